/*
 * Gives scene objects hit points, movement bounds, tile and object-layer collision, a weapon,
 * player input and timed invincibility or invulnerability on top of LWBasicObject. UpdateObject
 * drives each frame in a fixed order: input and friction, movement, collision detection, weapon
 * reload, animation and particles, attachment and destruction timers, child objects, AI, spawns,
 * then the two protection timers. Tilemap collision is chosen by tile type and by
 * CollisionBehavior, while hits against pickup, enemy and bullet layers are routed into object
 * rules, which can reach ApplyModifier. ApplyModifier performs at most one action named by the
 * modifier, then applies each optional data key it finds, its spawns and its nested modifiers, so
 * effects can chain back and forth between this object and the object it hit. HP changes go
 * through AdjustCurHP, which clamps the value, emits hit particles and calls SetIsDestroyed when
 * HP reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace DraroNix
{
    /// <summary>
    /// Game object with HP and collision state. Every constructor resets this class's fields
    /// through Clear before it reads a template, so template flags are layered on top of the
    /// defaults set in ClearGameObjectData.
    /// </summary>
    public class LWGameObject : LWBasicObject
    {
        /// <summary>
        /// Maximum HP. Zero means HP can never kill the object, because AdjustCurHP and
        /// CalcWillHPChangeCauseDeath only treat zero HP as death when this value is above zero.
        /// </summary>
        protected int m_intMaxHP;
        /// <summary>
        /// Current HP, kept in the range 0 to m_intMaxHP by AdjustCurHP.
        /// </summary>
        protected int m_intCurHP;

        /// <summary>
        /// Counted down by one per UpdateInvincibility call. While it is above zero, IsInvincible
        /// is true, sparkle particles spawn, and the object-layer hit checks run even when their
        /// layer flags are off.
        /// </summary>
        protected int m_intInvincibilityTimer;
        /// <summary>
        /// Counted down by UpdateInvulnerability. While it is above zero the object blinks by
        /// toggling its hidden state.
        /// </summary>
        protected int m_intInvulnerabilityTimer;

        /// <summary>
        /// Area that CheckMovementBounds clamps the base position into. An empty rectangle turns
        /// clamping off.
        /// </summary>
        protected Rectangle m_rectMovementBounds;
        /// <summary>
        /// When true, clamping to a bound also flips the velocity on that axis. ClearGameObjectData
        /// sets it to true.
        /// </summary>
        public bool m_bWhenHitBoundsShouldRebound;
        /// <summary>
        /// Offsets from the main camera viewport, stored as left, top, width delta and height
        /// delta. Rectangle.Empty means the bounds do not follow the camera.
        /// </summary>
        protected Rectangle m_rectMovementBoundsFromViewportOffsets;

        protected bool m_bHitCheckPickupLayer;
        protected bool m_bHitCheckEnemyLayer;
        protected bool m_bHitCheckBulletLayer;
        protected bool m_bHitCheckTilemapParent;
        /// <summary>
        /// Holds a LWDefs.COLLISION_BEHAVIORS value as an int. UpdateCollisionDetection reacts only
        /// to DEFAULT and REBOUND, so any other value gets no position or velocity response from
        /// tiles.
        /// </summary>
        protected int m_intCollisionBehavior;

        protected bool m_bShouldDamageTiles;
        protected bool m_bCanTrigger_GotoMapTiles;

        /// <summary>
        /// Gamepad index that UpdatePlayerInput casts to PlayerIndex. ClearGameObjectData sets it
        /// to -1.
        /// </summary>
        protected int m_intControllingPlayer;

        /// <summary>
        /// These three fields hold the equipped weapon's definition, its visible object (kept in
        /// m_aChildObjects), and the number of UpdateWeapon calls left before the weapon may fire
        /// again.
        /// </summary>
        LWWeaponDef m_weaponDefEquipped;
        LWBasicObject m_weaponObjectEquipped;
        float m_fWeaponReloadCountdown;

        /// <summary>
        /// Created only when the template carries the [IsRoulettePowerup] key; null otherwise.
        /// </summary>
        protected LWPowerupObjData_Roulette m_PowerupData_Roulette;

        /// <summary>
        /// Alternates on each UpdateCollisionDetection call, so the three object-layer hit checks
        /// run every other frame.
        /// </summary>
        protected bool m_bHitCheckObjectsNextFrame;

        /// <summary>
        /// Spawn definition for invincibility sparkles. It is shared by every instance and created
        /// on the first UpdateInvincibility call that finds it null.
        /// </summary>
        public static LWSpawnDef m_spawndefSparkles;

        /// <summary>
        /// Name of an object rule that is applied to any enemy this object touches. An empty string
        /// skips it.
        /// </summary>
        public string m_strObjRuleToApply;

        public int MaxHP{get {return(m_intMaxHP);}}
        public int CurrentHP {get {return(m_intCurHP);}}
        public int InvincibilityTimer {get {return(m_intInvincibilityTimer);} set{m_intInvincibilityTimer = value;}}
        public int InvulnerabilityTimer {get {return(m_intInvulnerabilityTimer);} set {m_intInvulnerabilityTimer = value;}}
        public bool ShouldHitCheckPickupLayer { get { return m_bHitCheckPickupLayer; } set { m_bHitCheckPickupLayer = value; } }
        public bool ShouldHitCheckEnemyLayer { get { return m_bHitCheckEnemyLayer; } set { m_bHitCheckEnemyLayer = value; } }
        public bool ShouldHitCheckBulletLayer { get { return m_bHitCheckBulletLayer; } set { m_bHitCheckBulletLayer = value; } }
        public int CollisionBehavior { get { return m_intCollisionBehavior; } set { m_intCollisionBehavior = value; } }
        public bool ShouldDamageTiles { get { return m_bShouldDamageTiles; } set { m_bShouldDamageTiles = value; } }
        public bool CanTrigger_GotoMapTiles { get { return m_bCanTrigger_GotoMapTiles; } set { m_bCanTrigger_GotoMapTiles = value; } }
        public LWPowerupObjData_Roulette PowerupData_Roulette { get { return m_PowerupData_Roulette; } }

        /// <summary>
        /// Without a template, only the defaults from Clear apply.
        /// </summary>
        public LWGameObject(LWGameScene parentGameSceneIn, string strInternalNameIn)
            : base(parentGameSceneIn, strInternalNameIn)
        {
            Clear();
        }

        /// <summary>
        /// Reads template flags from the mere presence of their keys. SetDataFromTemplate differs:
        /// it parses [HitCheckTilemapParent] as a boolean and also reads [ShouldDamageTiles] and
        /// [CollisionBehavior_Rebound].
        /// </summary>
        public LWGameObject(LWGameScene parentGameSceneIn, string strInternalNameIn, LWObjectTemplate templateIn)
            : base(parentGameSceneIn, strInternalNameIn, templateIn)
        {
            Clear();

            if (templateIn != null)
            {
                // A MaxHealth of zero or less leaves HP at zero, the value set by Clear.
                if (templateIn.MaxHealth > 0)
                {
                    SetMaxHP(templateIn.MaxHealth);
                }

                if (templateIn.DoesGeneralDataExist("[HitCheckTilemapParent]"))
                {
                    SetHitCheckTilemapParent(true);
                }
                if (templateIn.DoesGeneralDataExist("[HitCheckAgainstsEnemies]"))
                {
                    ShouldHitCheckEnemyLayer = true;
                }
                if (templateIn.DoesGeneralDataExist("[HitCheckAgainstsPickupObjects]"))
                {
                    ShouldHitCheckPickupLayer = true;
                }
                if (templateIn.DoesGeneralDataExist("[HitCheckAgainstsBullets]"))
                {
                    ShouldHitCheckBulletLayer = true;
                }
                if (templateIn.DoesGeneralDataExist("[IsRoulettePowerup]"))
                {
                    m_PowerupData_Roulette = new LWPowerupObjData_Roulette();
                }
            }

            m_objectType = LWDefs.OBJECT_TYPES.GAME_OBJ;
        }

        public override LWDefs.OBJECT_TYPES GetObjectType()
        {
            return LWDefs.OBJECT_TYPES.GAME_OBJ;
        }

        /// <summary>
        /// Resets both base-class state and this class's state. Clear, by contrast, resets only
        /// this class's fields and leaves base-class data as it is.
        /// </summary>
        public virtual void ClearAll()
        {
            base.Clear();

            ClearGameObjectData();
        }

        protected void ClearGameObjectData()
        {
            m_intMaxHP = 0;
            m_intCurHP = 0;

            m_intInvincibilityTimer = 0;
            m_intInvulnerabilityTimer = 0;

            // An empty bounds rectangle means CheckMovementBounds does nothing until one of the
            // SetMovementBounds methods runs.
            m_rectMovementBounds = new Rectangle();
            m_bWhenHitBoundsShouldRebound = true;
            m_rectMovementBoundsFromViewportOffsets = Rectangle.Empty;

            m_bHitCheckPickupLayer = false;
            m_bHitCheckEnemyLayer = false;
            m_bHitCheckBulletLayer = false;
            m_bHitCheckTilemapParent = false;
            // Default behavior stops the object against blocked tiles rather than bouncing it.
            m_intCollisionBehavior = (int)LWDefs.COLLISION_BEHAVIORS.DEFAULT;

            m_bShouldDamageTiles = false;
            m_bCanTrigger_GotoMapTiles = false;

            m_intControllingPlayer = -1;

            m_weaponDefEquipped = null;
            m_weaponObjectEquipped = null;
            m_fWeaponReloadCountdown = 0;

            m_PowerupData_Roulette = null;

            m_strObjRuleToApply = "";

            // Starts true so the first UpdateCollisionDetection after a reset runs the
            // object-layer checks.
            m_bHitCheckObjectsNextFrame = true;
        }

        public void Clear()
        {
            ClearGameObjectData();
        }

        /// <summary>
        /// Returns without change when no template is set. Keys can only switch flags on, except
        /// [HitCheckTilemapParent], which can also switch that check off. The template's flags are
        /// applied before base.SetDataFromTemplate runs.
        /// </summary>
        public override void SetDataFromTemplate()
        {
            if (m_objectTemplate == null)
            {
                return;
            }

            if (m_objectTemplate.MaxHealth > 0)
            {
                SetMaxHP(m_objectTemplate.MaxHealth);
            }

            if (m_objectTemplate.DoesGeneralDataExist("[HitCheckTilemapParent]"))
            {
                // The stored value is parsed with Convert.ToBoolean, so "False" turns the check
                // off. A non-boolean string throws FormatException.
                SetHitCheckTilemapParent(Convert.ToBoolean(m_objectTemplate.GetGeneralData("[HitCheckTilemapParent]")));
            }
            if (m_objectTemplate.DoesGeneralDataExist("[HitCheckAgainstsEnemies]"))
            {
                ShouldHitCheckEnemyLayer = true;
            }
            if (m_objectTemplate.DoesGeneralDataExist("[HitCheckAgainstsPickupObjects]"))
            {
                ShouldHitCheckPickupLayer = true;
            }
            if (m_objectTemplate.DoesGeneralDataExist("[HitCheckAgainstsBullets]"))
            {
                ShouldHitCheckBulletLayer = true;
            }
            if (m_objectTemplate.DoesGeneralDataExist("[ShouldDamageTiles]"))
            {
                m_bShouldDamageTiles = true;
            }
            // Rebound is the only behavior a template can select here. Without the key, the
            // behavior already set stays.
            if (m_objectTemplate.DoesGeneralDataExist("[CollisionBehavior_Rebound]"))
            {
                m_intCollisionBehavior = (int)LWDefs.COLLISION_BEHAVIORS.REBOUND;
            }

            if (m_objectTemplate.DoesGeneralDataExist("[IsRoulettePowerup]"))
            {
                m_PowerupData_Roulette = new LWPowerupObjData_Roulette();
            }

            base.SetDataFromTemplate();
        }

        /// <summary>
        /// Also refills current HP, so SetMaxHP(5) on a damaged object leaves it at 5 of 5.
        /// </summary>
        public void SetMaxHP(int intMaxHPIn)
        {
            m_intMaxHP = intMaxHPIn;
            m_intCurHP = intMaxHPIn;
        }

        /// <summary>
        /// Adds intChangeIn (negative for damage), clamps the result, spawns the template's on-hit
        /// particles, destroys the object at zero HP and returns the new HP. Example: with max 10
        /// and current 3, a change of -5 gives 0 and SetIsDestroyed runs; a change of +20 gives 10.
        /// </summary>
        public virtual int AdjustCurHP(int intChangeIn, int intHitPosXIn, int intHitPosYIn)
        {
            m_intCurHP += intChangeIn;
            if (m_intCurHP < 0)
            {
                m_intCurHP = 0;
            }
            else if (m_intCurHP > m_intMaxHP)
            {
                m_intCurHP = m_intMaxHP;
            }

            if (m_objectTemplate != null)
            {
                int intSpawnDefCount = m_objectTemplate.GetParticleSpawnDefCount_OnHit();
                // Each on-hit spawn definition rolls CalcShouldSpawn once, then emits
                // CalcSpawnCount particles on the foreground layer. Randomized definitions use the
                // hit position; the others use the object's own position.
                for (int intIndex = 0; intIndex < intSpawnDefCount; intIndex++)
                {
                    LWSpawnDef spawnDef = m_objectTemplate.GetParticleSpawnDefAtIndex_OnHit(intIndex);
                    if (spawnDef.CalcShouldSpawn())
                    {
                        int intSpawnCount = spawnDef.CalcSpawnCount();
                        for (int intSpawnIndex = 0; intSpawnIndex < intSpawnCount; intSpawnIndex++)
                        {
                            if (spawnDef.RandomizeSpawnPosition)
                            {
                                m_sceneParent.AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, spawnDef, intHitPosXIn, intHitPosYIn);
                            }
                            else
                            {
                                m_sceneParent.AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, spawnDef, (int)GetXPos(), (int)GetYPos());
                            }
                        }
                    }
                }
            }

            // With a maximum of zero, HP stays at zero, yet the object is never destroyed here.
            if (m_intCurHP == 0 && m_intMaxHP > 0)
            {
                SetIsDestroyed();
            }
            // The percentage uses integer division before it is converted to float, so 7 * 100 / 9
            // gives 77, not 77.8.
            if (m_spriteManager != null && m_intCurHP != 0 && m_intMaxHP != 0)
            {
                float fPercentage = m_intCurHP * 100 / m_intMaxHP;
                if (fPercentage > 80)
                {
                    m_spriteManager.SetCurAnimation(m_strDefaultIdle);
                }
                else if (fPercentage < 40)
                {
                    m_spriteManager.SetCurAnimation(m_strDefaultIdle);
                }
                else
                {
                    m_spriteManager.SetCurAnimation(m_strDefaultIdle);
                }
            }
            return m_intCurHP;
        }

        /// <summary>
        /// Predicts the result without changing HP. With max 10 and current 3, a change of -3
        /// returns true and -2 returns false. Objects with no maximum always return false.
        /// </summary>
        public bool CalcWillHPChangeCauseDeath(int intChangeIn)
        {
            if (m_intMaxHP > 0 && m_intCurHP + intChangeIn <= 0) { return true; }

            return false;
        }

        /// <summary>
        /// With return-to-spawn set, the object is only moved to the camera's X and its spawn Y,
        /// and it is not marked destroyed. Otherwise, children and attached objects are destroyed
        /// first and the attached list is emptied. Death particles and death spawns run only on the
        /// first call.
        /// </summary>
        public override void SetIsDestroyed()
        {
            if (m_bOnDestroyReturnToSpawnPos == true)
            {
                SetPosition(m_sceneParent.GetMainCamera().GetXPos(), m_v3SpawnPosition.Y);
            }
            else
            {
                // Captured before m_bIsDestroyed is set, so the later steps can tell the first
                // call from repeated ones.
                bool bFirstCalled = !m_bIsDestroyed;

                for (int i = 0; i < m_aChildObjects.Count(); i++)
                {
                    m_aChildObjects[i].SetIsDestroyed();
                }

                for (int i = 0; i < m_aAttachedObjects.Count(); i++)
                {
                    m_aAttachedObjects[i].SetIsDestroyed();
                }
                // Attached objects are removed from the list after being destroyed; child objects
                // stay in m_aChildObjects.
                m_aAttachedObjects.Clear();

                m_bIsDestroyed = true;

                if (m_objectTemplate != null)
                {
                    if (bFirstCalled)
                    {
                        int intSpawnDefCount = m_objectTemplate.GetParticleSpawnDefCount_OnDeath();
                        for (int intIndex = 0; intIndex < intSpawnDefCount; intIndex++)
                        {
                            LWSpawnDef spawnDef = m_objectTemplate.GetParticleSpawnDefAtIndex_OnDeath(intIndex);
                            if (spawnDef.CalcShouldSpawn())
                            {
                                if (spawnDef.RandomizeSpawnPosition)
                                {
                                    // Randomized death particles appear at a random point inside
                                    // the object's image rather than at its origin.
                                    Vector2 v2Point = CalcRandomPointInObjectImage();
                                    m_sceneParent.AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, spawnDef, (int)v2Point.X, (int)v2Point.Y);
                                }
                                else
                                {
                                    m_sceneParent.AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, spawnDef, (int)GetXPos(), (int)GetYPos());
                                }
                            } 
                        }

                        int intObjectSpawnDefCountOnDeath = m_objectTemplate.GetObjectToSpawnOnDeathCount();
                        Vector3 v3Pos = GetPostion();
                        // Each death spawn definition rolls once, then creates CalcSpawnCount
                        // objects at the object's current position in its tilemap.
                        for (int intObjectSpawn = 0; intObjectSpawn < intObjectSpawnDefCountOnDeath; intObjectSpawn++)
                        {
                            LWSpawnDef spawnDef = m_objectTemplate.GetObjectToSpawnOnDeathAtIndex(intObjectSpawn);
                            if (spawnDef != null && spawnDef.CalcShouldSpawn() && m_sceneParent != null)
                            {
                                int intSpawnCount = spawnDef.CalcSpawnCount();
                                for (int i = 0; i < intSpawnCount; i++)
                                {
                                    m_sceneParent.CreateObjectsFromSpawnDef(spawnDef, (int)GetXPos(), (int)GetYPos(), m_tilemapParent, null);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one modifier to this object, with objectIn as the other party of the hit (it may
        /// be null). Steps run in order: an optional likelihood roll, the prerequisites check, at
        /// most one action chosen by modIn.Action, then each data key present, the spawn
        /// definitions, nested modifiers, the gift knock-out, the sound and finally
        /// self-destruction. Actions that need a player are skipped when PlayerOwnership has none.
        /// </summary>
        public override void ApplyModifier(LWModifierDef modIn, LWBasicObject objectIn)
        {
            LWPlayer player = LWGameplaySession.GetPlayer(PlayerOwnership);
            // [Likelihood] is a percent parsed with the invariant culture. The modifier is skipped
            // when the roll exceeds it, so a roll of 30 against 25 returns early while 20
            // continues.
            if (modIn.DoesDataExist("[Likelihood]"))
            {
                float fLikelihood = float.Parse(modIn.GetData("[Likelihood]"), System.Globalization.CultureInfo.InvariantCulture);
                float fDiceRoll = LWRandomizer.GetRandomNumber(0.0f, 100.0f);
                if (fDiceRoll > fLikelihood)
                {
                    return;
                }
            }

            if (modIn.ArePrereqsSatisfied(this, objectIn) == false) { return; }

            // Attaching converts the position into an offset from the hit object and stops all
            // motion. At (150, 80), attaching to an object at (100, 50) stores (50, 30).
            if (objectIn != null && (modIn.Action == LWDefs.MODIFIER_ATTACH_TO_HIT_OBJECT))
            {
                objectIn.AddAttachedObject(this);
                m_bPositionBasedOnAttachmentParent = true;
                float fNewXPos = GetXPos() - objectIn.GetXPos();
                float fNewYPos = GetYPos() - objectIn.GetYPos();
                SetPosition(fNewXPos, fNewYPos);
                m_v3Velocity = Vector3.Zero;
                m_v3Acceleration = Vector3.Zero;
                if (modIn.DoesDataExist(LWDefs.MOD_DATA_ATTACHMENT_COUNTDOWN))
                {
                    string strCount = modIn.GetData(LWDefs.MOD_DATA_ATTACHMENT_COUNTDOWN);
                    StartAttachmentCountdown(Convert.ToInt32(strCount));
                }
            }
            else if (player != null && modIn.Action == LWDefs.MODIFIER_ADD_TO_PLAYER_INVENTORY)
            {
                float fChange = modIn.NumericValue;
                // Gift amounts are scaled by 1.57 while the player's main item is one specific
                // item, so a value of 10 adds 15.7.
                if (modIn.StringValue == "Gift" && player != null && player.MainItem == "ES7_Icon_HalfPie")
                {
                    fChange *= 1.57f;
                }
                player.AddToInventory(modIn.StringValue, fChange);
            }
            else if (modIn.Action == "ADD_TO_GLOBAL_DATA")
            {
                LWGameplaySession.GlobalDataPool.AddIntData(modIn.StringValue, modIn.NumericValue);
                // Collecting Gold also plays one of five coin sounds, picked by a random number.
                if (modIn.StringValue == "Gold")
                {
                    int intRollForCoin = LWRandomizer.GetRandomNumber(4, 0);
                    if (intRollForCoin == 0)
                    {
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_Coin_1");
                    }
                    else if (intRollForCoin == 1)
                    {
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_Coin_2");
                    }
                    else if (intRollForCoin == 2)
                    {
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_Coin_3");
                    }
                    else if (intRollForCoin == 3)
                    {
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_Coin_4");
                    }
                    else if (intRollForCoin == 4)
                    {
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_Coin_5");
                    }
                }
            }
            else if (player != null && modIn.Action == "ADVANCE_PLAYER_COMBO")
            {
                player.AdvanceCombo(modIn.StringValue);
            }
            else if (modIn.Action == LWDefs.MODIFIER_UNATTACH)
            {
                UnattachFromAttachmentParent();
                // Unattaching throws the object with a random Y velocity drawn from bounds -2 and
                // -10, both negative, plus a random X velocity.
                SetYVelocity(LWRandomizer.GetRandomNumber(-2, -10));
                SetXVelocity(LWRandomizer.GetRandomNumber(3, -3));
            }
            else if (modIn.Action == LWDefs.MODIFIER_ADJUST_HP)
            {
                // The hit position passed on is the other object's position, or (0, 0) when there
                // is no other object. It only matters for randomized on-hit particles.
                if (objectIn != null)
                {
                    AdjustCurHP(modIn.NumericValue, (int)objectIn.GetXPos(), (int)objectIn.GetYPos());
                }
                else
                {
                    AdjustCurHP(modIn.NumericValue, 0, 0);
                }
            }
            else if (modIn.Action == "ADJUST_SCENE_TIMER")
            {
                m_sceneParent.AdjustGameTimer(modIn.NumericValue);
                // Losing time grants 300 invulnerability ticks; gaining time does not.
                if (modIn.NumericValue < 0)
                {
                    m_intInvulnerabilityTimer = 300;
                }
            }
            else if(modIn.Action == "SET_PLAYER_WEAPON")
            {
                SetWeaponByName(modIn.StringValue);
            }
            else if (player != null && modIn.Action == "SET_PLAYER_MAIN_ITEM")
            {
                player.SetMainItem(modIn.StringValue);
            }
            else if (modIn.Action == "SET_PLAYER_INVINCIBLE")
            {
                m_intInvincibilityTimer = modIn.NumericValue;
            }
            else if (modIn.Action == "SEND_SCENE_MESSAGE")
            {
                m_sceneParent.SendMessage(modIn.StringValue);
            }

            // The data keys below are independent of the action chosen above. One modifier can
            // both perform an action and, for example, hide the object and change its velocity.
            if (modIn.DoesDataExist(LWDefs.MOD_DATA_HIDE_SELF) == true)
            {
                Hide();
            }
            if (modIn.DoesDataExist(LWDefs.MOD_DATA_UNHIDE_SELF) == true)
            {
                Unhide();
            }
            if (modIn.DoesDataExist(LWDefs.MOD_DATA_MOVE_TO_OBJ_LAYER) == true)
            {
                string strNewLayer = modIn.GetData(LWDefs.MOD_DATA_MOVE_TO_OBJ_LAYER);
                if (strNewLayer != "")
                {
                    // The layer change is queued on the scene rather than performed here.
                    m_sceneParent.AddToQueue_MoveObjectToNewLayer(this, strNewLayer);
                }
            }
            if (modIn.DoesDataExist("[AdjustYVelocity]") == true)
            {
                string strYVelocity = modIn.GetData("[AdjustYVelocity]");
                if (strYVelocity != "")
                {
                    AdjustYVelocity(float.Parse(strYVelocity, System.Globalization.CultureInfo.InvariantCulture), false);
                }
            }
            // Pushes this object away from objectIn along X. With a value of 4, an object at x 120
            // against one at x 100 passes 4 to AdjustXVelocity; at x 80 it passes -4.
            if (objectIn != null && modIn.DoesDataExist("[AdjustXVelocityRelativeToObject2]") == true)
            {
                string strXVelocity = modIn.GetData("[AdjustXVelocityRelativeToObject2]");
                if (strXVelocity != "")
                {
                    int intMyXPos = (int)GetXPos();
                    int intObjectXPos = (int)objectIn.GetXPos();
                    if (intMyXPos > intObjectXPos)
                    {
                        AdjustXVelocity(float.Parse(strXVelocity, System.Globalization.CultureInfo.InvariantCulture), false);
                    }
                    else
                    {
                        AdjustXVelocity(-1.0f * float.Parse(strXVelocity, System.Globalization.CultureInfo.InvariantCulture), false);
                    }
                }
            }
            if (modIn.DoesDataExist("[SetYVelocity]") == true)
            {
                string strYVelocity = modIn.GetData("[SetYVelocity]");
                if (strYVelocity != "")
                {
                    SetYVelocity(float.Parse(strYVelocity, System.Globalization.CultureInfo.InvariantCulture));
                    // Setting the Y velocity also switches to the Jumping animation.
                    SetCurrentAnimation("Jumping");
                }
            }
            if (modIn.DoesDataExist("[SetHitCheckTilemapParent]") == true)
            {
                string strSetting = modIn.GetData("[SetHitCheckTilemapParent]");
                if (strSetting != "")
                {
                    SetHitCheckTilemapParent(Convert.ToBoolean(strSetting));
                }
            }
            if (modIn.DoesDataExist("[ResetDoubleJumps]") == true)
            {
                m_intDoubleJumps = 0;
            }
            // [AdjustHP] is parsed as a float and truncated toward zero, so "-2.7" passes -2 to
            // AdjustCurHP.
            if (modIn.DoesDataExist("[AdjustHP]") == true)
            {
                string strChange = modIn.GetData("[AdjustHP]");
                if (strChange != "")
                {
                    float fChange = float.Parse(strChange, System.Globalization.CultureInfo.InvariantCulture);
                    if (objectIn != null)
                    {
                        AdjustCurHP((int)fChange, (int)objectIn.GetXPos(), (int)objectIn.GetYPos());
                    }
                    else
                    {
                        AdjustCurHP((int)fChange, 0, 0);
                    }
                }
            }
            // Every spawn definition on the modifier is created at this object's position, with no
            // likelihood roll in this method.
            int intSpawnDefCount = modIn.GetSpawnDefCount();
            for (int i = 0; i < intSpawnDefCount; i++)
            {
                LWSpawnDef spawnDef = modIn.GetSpawnDefAtIndex(i);
                if (spawnDef != null)
                {
                    m_sceneParent.CreateObjectsFromSpawnDef(spawnDef, (int)GetXPos(), (int)GetYPos(), m_tilemapParent, null);
                }
            }
            // Nested modifiers are routed by comparing their ApplyToHitObject flag with the
            // parent's. When the two flags match, the nested modifier applies to this object by
            // recursing into this method. Otherwise it goes to objectIn, with this object as the
            // other party. A nested modifier aimed at a missing objectIn is dropped.
            int intNestedModCount = modIn.GetNestedModifierCount();
            for (int i = 0; i < intNestedModCount; i++)
            {
                LWModifierDef nestedModDef = modIn.GetNestedModifierAtIndex(i);
                if (nestedModDef != null)
                {
                    if (modIn.ApplyToHitObject)
                    {
                        if (nestedModDef.ApplyToHitObject)
                        {
                            ApplyModifier(nestedModDef, objectIn);
                        }
                        else if (objectIn != null)
                        {
                            objectIn.ApplyModifier(nestedModDef, this);
                        }
                    }
                    else
                    {
                        if (nestedModDef.ApplyToHitObject)
                        {
                            if (objectIn != null) { objectIn.ApplyModifier(nestedModDef, this); }
                        }
                        else
                        {
                            ApplyModifier(nestedModDef, objectIn);
                        }
                    }
                }
            }

            if(player != null)
            {
                // The knock-out key removes one Gift when the player has any and shows a ghost
                // particle. It always grants 200 invulnerability ticks, even when there are no
                // gifts.
                if(modIn.DoesDataExist("[ES7_KnockGiftsOutOfInventory]") == true)
                {
                    float fGiftCount = player.GetItemCountFromInventory("Gift");
                    if(fGiftCount > 0.0f)
                    {
                        player.AddToInventory("Gift", -1.0f);
                        m_sceneParent.AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, new LWSpawnDef("EI2_Gift_Ghost"), (int)GetXPos(), (int)GetYPos());
                    }

                    m_intInvulnerabilityTimer = 200;
                }
            }

            if(modIn.DoesDataExist("[PlaySound]"))
            {
                LWSoundsystem.playSingleSound(modIn.GetData("[PlaySound]"));
            }
            // Destruction comes last, so every other effect of the modifier has already run.
            if(modIn.DoesDataExist("[DestroySelf]") == true)
            {
                SetIsDestroyed();
            }
        }

        /// <summary>
        /// Uses the assigned direction calculator if there is one; otherwise it computes a
        /// full-rotation direction from the last to the current base position. A result equal to
        /// COUNT is ignored, keeping the previous direction.
        /// </summary>
        public override void RecalcDirection()
        {
            int intDirection;
            if (m_directionCalculator != null)
            {
                intDirection = m_directionCalculator.CalcDirection(this);
            }
            else
            {
                intDirection = LWDirectionCalculator.CalcDirection_FullRotation(m_v3LastPosition, m_v3BasePosition);
            }

            if (intDirection != (int)LWDefs.DIRECTIONS.COUNT)
            {
                m_intDirection = intDirection;
            }
        }

        /// <summary>
        /// Converts X to a tile column with floor division: x 70 with 32-pixel tiles gives 2, and x
        /// -5 gives -1. Returns INVALID_DATA when there is no tilemap.
        /// </summary>
        public int CalcTilePositionX()
        {
            if (m_tilemapParent == null) { return LWDefs.INVALID_DATA; }
            return (int)Math.Floor((double)(GetXPos() / m_tilemapParent.TilePixelWidth));
        }

        /// <summary>
        /// Same conversion as CalcTilePositionX, on the Y axis using the tile height.
        /// </summary>
        public int CalcTilePositionY()
        {
            if (m_tilemapParent == null) { return LWDefs.INVALID_DATA; }
            return (int)Math.Floor((double)(GetYPos() / m_tilemapParent.TilePixelHeight));
        }

        /// <summary>
        /// Takes two corners and stores them as origin plus size, so (10, 20, 110, 220) becomes X
        /// 10, Y 20, width 100, height 200. Corners given in reverse order produce negative sizes.
        /// </summary>
        public void SetMovementBounds(int intX1In, int intY1In, int intX2In, int intY2In)
        {
            m_rectMovementBounds.X = intX1In;
            m_rectMovementBounds.Y = intY1In;
            m_rectMovementBounds.Width = intX2In - intX1In;
            m_rectMovementBounds.Height = intY2In - intY1In;
        }

        /// <summary>
        /// Bounds run from the map origin to the start of the last tile, so 20 columns of 32 pixels
        /// give a width of 608. Requires a tilemap parent.
        /// </summary>
        public void SetMovementBoundsFromTilemapParent()
        {
            m_rectMovementBounds.X = 0;
            m_rectMovementBounds.Y = 0;
            m_rectMovementBounds.Width = m_tilemapParent.TilePixelWidth * (m_tilemapParent.MapWidth - 1);
            m_rectMovementBounds.Height = m_tilemapParent.TilePixelHeight * (m_tilemapParent.MapHeight - 1);
        }

        /// <summary>
        /// Stores offsets from the viewport and applies them at once. Top 10, bottom -10, left 20,
        /// right -20 store X 20, Y 10, width -40, height -20. Against an 800 by 600 viewport at (0,
        /// 0), the bounds become X 20, Y 10, width 760, height 580. All-zero offsets equal
        /// Rectangle.Empty, so the bounds then stop following the camera.
        /// </summary>
        public void SetMovementBoundsFromCamera(int intTopOffset, int intBottomOffset, int intLeftOffset, int intRightOffset)
        {
            m_rectMovementBoundsFromViewportOffsets.X = intLeftOffset;
            m_rectMovementBoundsFromViewportOffsets.Y = intTopOffset; 
            m_rectMovementBoundsFromViewportOffsets.Width = intRightOffset - intLeftOffset;
            m_rectMovementBoundsFromViewportOffsets.Height = intBottomOffset - intTopOffset;

            UpdateMovementBoundsFromCamera();
        }

        /// <summary>
        /// Recomputes the bounds from the main camera's current viewport. Does nothing while no
        /// offsets are stored.
        /// </summary>
        protected void UpdateMovementBoundsFromCamera()
        {
            if (m_rectMovementBoundsFromViewportOffsets == Rectangle.Empty) { return; }
            LWCamera2D mainCamera = m_sceneParent.GetMainCamera();

            m_rectMovementBounds.X = mainCamera.ViewportLeft + m_rectMovementBoundsFromViewportOffsets.Left;
            m_rectMovementBounds.Y = mainCamera.ViewportTop + m_rectMovementBoundsFromViewportOffsets.Top;
            m_rectMovementBounds.Width = mainCamera.ViewportWidth + m_rectMovementBoundsFromViewportOffsets.Width;
            m_rectMovementBounds.Height = mainCamera.ViewportHeight + m_rectMovementBoundsFromViewportOffsets.Height;
        }

        /// <summary>
        /// Clamps the base position into the bounds on each axis and, when rebounding is on, flips
        /// that axis's velocity. Right and Bottom are X plus width and Y plus height, so a position
        /// exactly on an edge is left alone.
        /// </summary>
        public void CheckMovementBounds()
        {
            if (m_rectMovementBounds.IsEmpty) { return; }
            if (m_v3BasePosition.X > m_rectMovementBounds.Right)
            {
                m_v3BasePosition.X = m_rectMovementBounds.Right;
                if (m_bWhenHitBoundsShouldRebound)
                {
                    m_v3Velocity.X *= -1.0f;
                }
            }
            else if (m_v3BasePosition.X < m_rectMovementBounds.Left)
            {
                m_v3BasePosition.X = m_rectMovementBounds.Left;
                if (m_bWhenHitBoundsShouldRebound)
                {
                    m_v3Velocity.X *= -1.0f;
                }
            }

            if (m_v3BasePosition.Y > m_rectMovementBounds.Bottom)
            {
                m_v3BasePosition.Y = m_rectMovementBounds.Bottom;
                if (m_bWhenHitBoundsShouldRebound)
                {
                    m_v3Velocity.Y *= -1.0f;
                }
            }
            else if (m_v3BasePosition.Y < m_rectMovementBounds.Top)
            {
                m_v3BasePosition.Y = m_rectMovementBounds.Top;
                if (m_bWhenHitBoundsShouldRebound)
                {
                    m_v3Velocity.Y *= -1.0f;
                }
            }
        }

        /// <summary>
        /// Maps X to 0 at the left bound and 100 at the right, truncated: bounds 100 to 300 with x
        /// 150 give 25. Positions outside the bounds give values below 0 or above 100. A zero-width
        /// bound returns 0.
        /// </summary>
        public int CalcXPosAsPercentageInRelationToMovementBounds()
        {
            float fBoundsXPos1 = m_rectMovementBounds.Left;
            float fBoundsXPos2 = m_rectMovementBounds.Right;
            float fCurXPos = (int)GetXPos();

            if (fBoundsXPos1 == fBoundsXPos2) { return 0;};

            float fPercentage = ((fCurXPos - fBoundsXPos1) / (fBoundsXPos2 - fBoundsXPos1)) * 100.0f;
            return (int)fPercentage;
        }

        /// <summary>
        /// Same mapping as the X version, between the top and bottom bounds.
        /// </summary>
        public int CalcYPosAsPercentageInRelationToMovementBounds()
        {
            float fBoundsYPos1 = m_rectMovementBounds.Top;
            float fBoundsYPos2 = m_rectMovementBounds.Bottom;
            float fCurYPos = (int)GetYPos();

            if (fBoundsYPos1 == fBoundsYPos2) { return 0; };

            float fPercentage = ((fCurYPos - fBoundsYPos1) / (fBoundsYPos2 - fBoundsYPos1)) * 100.0f;
            return (int)fPercentage;
        }

        /// <summary>
        /// Object layers are tested every other call. The tilemap is tested on every call, using
        /// only the tile under the base position.
        /// </summary>
        public void UpdateCollisionDetection()
        {
            if (m_bHitCheckObjectsNextFrame)
            {
                HitCheckPickupLayer();
                HitCheckEnemyLayer();
                HitCheckBulletLayer();
                m_bHitCheckObjectsNextFrame = false;
            }
            else
            {
                m_bHitCheckObjectsNextFrame = true;
            }

            if (m_bHitCheckTilemapParent == true && m_tilemapParent != null)
            {
                LWTilemapObject tileObj = m_tilemapParent.GetTilemapObjectAtPosition((int)m_v3BasePosition.X, (int)(m_v3BasePosition.Y));
                if (tileObj != null)
                {
                    bool bHitCheckOccurred = false;

                    int intTileType = tileObj.GetTileType();
                    switch (intTileType)
                    {
                        // A fully blocked tile always counts as a hit, even when the collision
                        // behavior gives no response.
                        case (int)LWTilemapObject.TILE_TYPE.BLOCKED:
                            {
                                bHitCheckOccurred = true;
                                switch (m_intCollisionBehavior)
                                {
                                    case (int)LWDefs.COLLISION_BEHAVIORS.DEFAULT:
                                        {
                                            // tileObj is passed by reference, so the damage and
                                            // rules below apply to whichever tile the default
                                            // handler settles on.
                                            OnCollision_Default(ref tileObj, CalcTilePositionX(), CalcTilePositionY());
                                        }
                                        break;
                                    case (int)LWDefs.COLLISION_BEHAVIORS.REBOUND:
                                        {
                                            OnCollision_Rebound(tileObj, CalcTilePositionX(), CalcTilePositionY());
                                        }
                                        break;
                                }
                            }
                            break;
                        // Diagonal tiles count as a hit only when the handler reports that it
                        // moved the object.
                        case (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NE:
                        case (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SE:
                        case (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SW:
                        case (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NW:
                            {
                                if (CollisionBehavior == (int)LWDefs.COLLISION_BEHAVIORS.DEFAULT)
                                {
                                    bHitCheckOccurred = OnCollision_Default_Diagonal(m_tilemapParent.GetTileRectAtPosition((int)m_v3BasePosition.X, (int)m_v3BasePosition.Y), tileObj.GetTileType());
                                }
                                else if (CollisionBehavior == (int)LWDefs.COLLISION_BEHAVIORS.REBOUND)
                                {
                                    bHitCheckOccurred = OnCollision_Rebound_Diagonal(m_tilemapParent.GetTileRectAtPosition((int)m_v3BasePosition.X, (int)m_v3BasePosition.Y), tileObj.GetTileType());
                                }
                            }
                            break;
                        case (int)LWTilemapObject.TILE_TYPE.GOTO_MAP:
                            {
                                // When allowed, touching a go-to-map tile loads a fixed scene
                                // name.
                                if (m_bCanTrigger_GotoMapTiles == true)
                                {
                                    m_sceneParent.LoadScene("EL_TestLevel");
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    // Tiles that have a template lose 1 HP each time a tile-damaging object hits
                    // them.
                    if (m_bShouldDamageTiles)
                    {
                        if (bHitCheckOccurred)
                        {
                            if (tileObj.ObjectTemplate != null)
                            {
                                tileObj.AdjustCurHP(-1, (int)m_v3BasePosition.X, (int)m_v3BasePosition.Y);
                            }
                        }
                    }

                    // Blocked-tile object rules fire only after a real hit, with the tile as the
                    // other object.
                    if (bHitCheckOccurred)
                    {
                        if(tileObj.IsBlockedTile())
                        {
                            ApplyObjectRule(LWDefs.OBJRULE_ON_HIT_BLOCKED_TILE, tileObj);
                        }
                    }
                } 
            }
        }

        /// <summary>
        /// Runs when the pickup flag is set or the object is invincible. The first overlapping
        /// pickup gets the on-hit-player rule, with this object as the other party, for itself and
        /// its children. The player HUD element, if found, plays a bounce.
        /// </summary>
        public void HitCheckPickupLayer()
        {
            if (!m_bHitCheckPickupLayer && !IsInvincible()) { return; }
            LWBasicObject pickupObj = m_sceneParent.HitCheckGameObjectLayer(this, LWDefs.GAMEOBJ_LAYER_PICKUP, true);
            if (pickupObj != null)
            {
                pickupObj.ApplyObjectRule(LWDefs.OBJRULE_ON_HIT_PLAYER, this);
                pickupObj.ApplyObjectRuleToChildObjects(LWDefs.OBJRULE_ON_HIT_PLAYER, this);

                LWUIObject uiObj = LWUIManager.FindUIObjectInScreen("MainHUD", "Player1Hud");
                if (uiObj != null)
                {
                    uiObj.ApplyAnimationEffect_BounceBack(0, -1);
                }
            }
        }

        /// <summary>
        /// Runs when the enemy flag is set or the object is invincible. The enemy receives this
        /// object's extra rule only after this object's own on-hit-enemy rule has run.
        /// </summary>
        public void HitCheckEnemyLayer()
        {
            if (m_bHitCheckEnemyLayer || IsInvincible())
            {
                LWBasicObject enemyObj = m_sceneParent.HitCheckGameObjectLayer(this, LWDefs.GAMEOBJ_LAYER_ENEMY, true);
                if (enemyObj != null)
                {
                    ApplyObjectRule(LWDefs.OBJRULE_ON_HIT_ENEMY, enemyObj);
                    if (m_strObjRuleToApply != "")
                    {
                        enemyObj.ApplyObjectRule(m_strObjRuleToApply, this);
                    }
                }
            }
        }

        /// <summary>
        /// On a bullet hit, only this object's rule runs; the bullet itself gets no rule here.
        /// </summary>
        public void HitCheckBulletLayer()
        {
            if (m_bHitCheckBulletLayer || IsInvincible())
            {
                LWBasicObject bulletObj = m_sceneParent.HitCheckGameObjectLayer(this, LWDefs.GAMEOBJ_LAYER_BULLET, true);
                if (bulletObj != null)
                {
                    ApplyObjectRule(LWDefs.OBJRULE_ON_HIT_BULLET, bulletObj);
                }
            }
        }

        /// <summary>
        /// Bounces off a blocked tile by testing the move segment from the last to the current base
        /// position against the tile's top, bottom, left and right edges, in that order. Only the
        /// first crossed edge is handled. If the neighbour behind that edge is blocked on the
        /// facing side, the other velocity axis flips and the object moves to CalcCloserPoint's
        /// pick of two points one pixel outside the tile. If no edge is crossed, both axes flip.
        /// </summary>
        public virtual void OnCollision_Rebound(LWTilemapObject tileObjIn, int intTileXIn, int intTileYIn)
        {
            // When 10 damage would kill the tile and its template asks to ignore rebound on the
            // final hit, the object keeps its course.
            if (m_bShouldDamageTiles && tileObjIn.CalcWillHPChangeCauseDeath(-10))
            {
                LWObjectTemplate template = tileObjIn.ObjectTemplate;
                if (template != null && template.IgnoreReboundOnFinalHit == true)
                {
                    return;
                }
            }

            LWLine lineToTest = new LWLine(m_v3LastPosition.X, m_v3LastPosition.Y, m_v3BasePosition.X, m_v3BasePosition.Y);
            Rectangle rectTiles = m_tilemapParent.GetTileRectAtTile(intTileXIn, intTileYIn);

            LWLine lineTop = new LWLine(rectTiles.Left, rectTiles.Top, rectTiles.Right, rectTiles.Top);
            Vector2 v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineTop, ref v2IntersectionPt))
            {
                // Crossing the top edge with an open tile above flips Y and places the object one
                // pixel above the edge.
                if (m_tilemapParent.IsTileBlocked_Bottom(intTileXIn, intTileYIn - 1) == false)
                {
                    InvertYVelocity();
                    SetPosition(GetXPos(), v2IntersectionPt.Y - 1);
                }
                else
                {
                    InvertXVelocity();
                    Vector2 v2Closer = Vector2.Zero;
                    CalcCloserPoint(rectTiles.Left - 1, v2IntersectionPt.Y, rectTiles.Right + 1, v2IntersectionPt.Y, ref v2Closer);
                    SetPosition(v2Closer.X, v2Closer.Y);
                }
                return;
            }
            lineTop = new LWLine(rectTiles.Left, rectTiles.Bottom, rectTiles.Right, rectTiles.Bottom);
            v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineTop, ref v2IntersectionPt))
            {
                // Mirror of the top-edge case for the bottom edge, checking the tile below.
                if (m_tilemapParent.IsTileBlocked_Top(intTileXIn, intTileYIn + 1) == false)
                {
                    InvertYVelocity();
                    SetPosition(GetXPos(), v2IntersectionPt.Y + 1);
                }
                else
                {
                    InvertXVelocity();
                    Vector2 v2Closer = Vector2.Zero;
                    CalcCloserPoint(rectTiles.Left - 1, v2IntersectionPt.Y, rectTiles.Right + 1, v2IntersectionPt.Y, ref v2Closer);
                    SetPosition(v2Closer.X, v2Closer.Y);
                }
                return;
            }

            // Side edges are tested only after both horizontal edges have missed.
            LWLine lineSide = new LWLine(rectTiles.Left, rectTiles.Top, rectTiles.Left, rectTiles.Bottom);
            v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineSide, ref v2IntersectionPt))
            {
                if (m_tilemapParent.IsTileBlocked_Right(intTileXIn - 1, intTileYIn) == false)
                {
                    InvertXVelocity();
                    SetPosition(v2IntersectionPt.X - 1, GetYPos());
                }
                else
                {
                    InvertYVelocity();
                    Vector2 v2Closer = Vector2.Zero;
                    CalcCloserPoint(v2IntersectionPt.X, rectTiles.Top - 1, v2IntersectionPt.X, rectTiles.Bottom + 1, ref v2Closer);
                    SetPosition(v2Closer.X, v2Closer.Y);
                }
                return;
            }
            lineSide = new LWLine(rectTiles.Right, rectTiles.Top, rectTiles.Right, rectTiles.Bottom);
            v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineSide, ref v2IntersectionPt))
            {
                if (m_tilemapParent.IsTileBlocked_Left(intTileXIn + 1, intTileYIn) == false)
                {
                    InvertXVelocity();
                    SetPosition(v2IntersectionPt.X + 1, GetYPos());
                }
                else
                {
                    InvertYVelocity();
                    Vector2 v2Closer = Vector2.Zero;
                    CalcCloserPoint(v2IntersectionPt.X, rectTiles.Top - 1, v2IntersectionPt.X, rectTiles.Bottom + 1, ref v2Closer);
                    SetPosition(v2Closer.X, v2Closer.Y);
                }
                return;
            }

            InvertYVelocity();
            InvertXVelocity();
        }

        void OnCollision_Rebound(Rectangle rectHit)
        {
            int intDistTop = Math.Abs(rectHit.Top - (int)m_v3BasePosition.Y);
            int intDistBottom = Math.Abs(rectHit.Bottom - (int)m_v3BasePosition.Y);
            int intDistRight = Math.Abs(rectHit.Right - (int)m_v3BasePosition.X);
            int intDistLeft = Math.Abs(rectHit.Left - (int)m_v3BasePosition.X);

            if (intDistTop <= intDistBottom && intDistTop <= intDistRight && intDistTop <= intDistLeft)
            {
                SetYVelocity(Math.Abs(GetYVelocity()) * -1);
                SetPosition(GetPostion().X, (float)(rectHit.Top - 1));
            }
            else if (intDistBottom <= intDistTop && intDistBottom <= intDistRight && intDistBottom <= intDistLeft)
            {
                SetYVelocity(Math.Abs(GetYVelocity()));
                SetPosition(GetPostion().X, (float)(rectHit.Bottom + 1));
            }
            else if (intDistRight <= intDistTop && intDistRight <= intDistBottom && intDistRight <= intDistLeft)
            {
                SetXVelocity(Math.Abs(GetXVelocity()));
                SetPosition((float)(rectHit.Right + 1), GetPostion().Y);
            }
            else if (intDistLeft <= intDistTop && intDistLeft <= intDistRight && intDistLeft <= intDistBottom)
            {
                if (intDistTop - GetYVelocity() < intDistLeft - GetXVelocity())
                {
                    SetYVelocity(Math.Abs(GetYVelocity()) * -1);
                    SetPosition(GetPostion().X, (float)(rectHit.Top - 1));
                }
                else
                {
                    SetXVelocity(Math.Abs(GetXVelocity()) * -1);
                    SetPosition((float)(rectHit.Left - 1), GetPostion().Y);
                }
            }
            else
            {
                SetYVelocity(GetYVelocity() * -1);
                SetXVelocity(GetXVelocity() * -1);
            }
        }

        /// <summary>
        /// Finds which edge of tileIn's adjusted bounding box the move segment crossed. If the tile
        /// across that edge is blocked on the side facing back, and it is not the tile just left,
        /// the method steps to it and tests again, updating tileIn and the tile coordinates through
        /// the ref parameters. tilePreviousIn keeps the search from stepping straight back. Writes
        /// the intersection point to v2IntersectionPtOut and returns INVALID when no edge is
        /// crossed.
        /// </summary>
        protected int CalcSideOfTileHit(ref LWTilemapObject tileIn, ref Vector2 v2IntersectionPtOut, ref int intTileXIn, ref int intTileYIn, LWTilemapObject tilePreviousIn)
        {
            LWLine lineToTest = new LWLine(m_v3LastPosition.X, m_v3LastPosition.Y, m_v3BasePosition.X, m_v3BasePosition.Y);
            Rectangle rectTiles = tileIn.CalcAdjustedBoundingBox();

            LWLine lineTop = new LWLine(rectTiles.Left, rectTiles.Top, rectTiles.Right, rectTiles.Top);
            if (lineToTest.IntersectsLine(lineTop, ref v2IntersectionPtOut))
            {
                if (m_tilemapParent.GetTilemapObject(intTileXIn, intTileYIn - 1) != tilePreviousIn && m_tilemapParent.IsTileBlocked_Bottom(intTileXIn, intTileYIn - 1))
                {
                    LWTilemapObject prevTile = tileIn;
                    intTileYIn--;
                    tileIn = m_tilemapParent.GetTilemapObject(intTileXIn, intTileYIn);
                    return CalcSideOfTileHit( ref tileIn, ref v2IntersectionPtOut, ref intTileXIn, ref intTileYIn, prevTile);
                }
                return (int)LWDefs.SIDE_OF_RECTANGLE.TOP;
            }
            lineTop = new LWLine(rectTiles.Left, rectTiles.Bottom, rectTiles.Right, rectTiles.Bottom);
            if (lineToTest.IntersectsLine(lineTop, ref v2IntersectionPtOut))
            {
                if (m_tilemapParent.GetTilemapObject(intTileXIn, intTileYIn + 1) != tilePreviousIn && m_tilemapParent.IsTileBlocked_Top(intTileXIn, intTileYIn + 1))
                {
                    LWTilemapObject prevTile = tileIn;
                    intTileYIn++;
                    tileIn = m_tilemapParent.GetTilemapObject(intTileXIn, intTileYIn);
                    return CalcSideOfTileHit(ref tileIn, ref v2IntersectionPtOut, ref intTileXIn, ref intTileYIn, prevTile);
                }
                return (int)LWDefs.SIDE_OF_RECTANGLE.BOTTOM;
            }

            LWLine lineSide = new LWLine(rectTiles.Left, rectTiles.Top, rectTiles.Left, rectTiles.Bottom);
            if (lineToTest.IntersectsLine(lineSide, ref v2IntersectionPtOut))
            {
                if (m_tilemapParent.GetTilemapObject(intTileXIn - 1, intTileYIn) != tilePreviousIn && m_tilemapParent.IsTileBlocked_Right(intTileXIn - 1, intTileYIn))
                {
                    LWTilemapObject prevTile = tileIn;
                    intTileXIn--;
                    tileIn = m_tilemapParent.GetTilemapObject(intTileXIn, intTileYIn);
                    return CalcSideOfTileHit(ref tileIn, ref v2IntersectionPtOut, ref intTileXIn, ref intTileYIn, prevTile);
                }
                return (int)LWDefs.SIDE_OF_RECTANGLE.LEFT;
            }
            lineSide = new LWLine(rectTiles.Right, rectTiles.Top, rectTiles.Right, rectTiles.Bottom);
            if (lineToTest.IntersectsLine(lineSide, ref v2IntersectionPtOut))
            {
                if (m_tilemapParent.GetTilemapObject(intTileXIn + 1, intTileYIn) != tilePreviousIn && m_tilemapParent.IsTileBlocked_Left(intTileXIn + 1, intTileYIn))
                {
                    LWTilemapObject prevTile = tileIn;
                    intTileXIn++;
                    tileIn = m_tilemapParent.GetTilemapObject(intTileXIn, intTileYIn);
                    return CalcSideOfTileHit(ref tileIn, ref v2IntersectionPtOut, ref intTileXIn, ref intTileYIn, prevTile);
                }
                return (int)LWDefs.SIDE_OF_RECTANGLE.RIGHT;
            }
            return (int)LWDefs.SIDE_OF_RECTANGLE.INVALID;
        }

        /// <summary>
        /// Stops the object against a blocked tile. CalcSideOfTileHit first walks tileObjIn and the
        /// tile coordinates along any chain of blocked neighbours; the chosen tile's edges are then
        /// tested top, bottom, left, right. Crossing an edge with an open neighbour zeroes that
        /// axis and places the object one pixel outside. Otherwise the other axis is zeroed and the
        /// object moves to CalcCloserPoint's pick. If no edge is crossed, both axes are zeroed.
        /// </summary>
        public virtual void OnCollision_Default(ref LWTilemapObject tileObjIn, int intTileXIn, int intTileYIn)
        {
            Vector2 v2IntersectionPt = Vector2.Zero;
            CalcSideOfTileHit(ref tileObjIn, ref v2IntersectionPt, ref intTileXIn, ref intTileYIn, null);

            LWLine lineToTest = new LWLine(m_v3LastPosition.X, m_v3LastPosition.Y, m_v3BasePosition.X, m_v3BasePosition.Y);
            Rectangle rectTiles = tileObjIn.CalcAdjustedBoundingBox();

            LWLine lineTop = new LWLine(rectTiles.Left, rectTiles.Top, rectTiles.Right, rectTiles.Top);
            if (lineToTest.IntersectsLine(lineTop, ref v2IntersectionPt))
            {
                if (m_tilemapParent.IsTileBlocked_Bottom(intTileXIn, intTileYIn - 1) == false)
                {
                    SetYVelocity(0);
                    SetPosition(GetXPos(), v2IntersectionPt.Y - 1);
                }
                else
                {
                    SetXVelocity(0);
                    Vector2 v2Closer = Vector2.Zero;
                    CalcCloserPoint(rectTiles.Left - 1, v2IntersectionPt.Y, rectTiles.Right + 1, v2IntersectionPt.Y, ref v2Closer);
                    SetPosition(v2Closer.X, v2Closer.Y);
                }
                return;
            }
            lineTop = new LWLine(rectTiles.Left, rectTiles.Bottom, rectTiles.Right, rectTiles.Bottom);
            v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineTop, ref v2IntersectionPt))
            {
                if (m_tilemapParent.IsTileBlocked_Top(intTileXIn, intTileYIn + 1) == false)
                {
                    SetYVelocity(0);
                    SetPosition(GetXPos(), v2IntersectionPt.Y + 1);
                }
                else
                {
                    SetXVelocity(0);
                    Vector2 v2Closer = Vector2.Zero;
                    CalcCloserPoint(rectTiles.Left - 1, v2IntersectionPt.Y, rectTiles.Right + 1, v2IntersectionPt.Y, ref v2Closer);
                    SetPosition(v2Closer.X, v2Closer.Y);
                }
                return;
            }

            LWLine lineSide = new LWLine(rectTiles.Left, rectTiles.Top, rectTiles.Left, rectTiles.Bottom);
            v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineSide, ref v2IntersectionPt))
            {
                if (m_tilemapParent.IsTileBlocked_Right(intTileXIn - 1, intTileYIn) == false)
                {
                    SetXVelocity(0);
                    SetPosition(v2IntersectionPt.X - 1, GetYPos());
                }
                else
                {
                    SetYVelocity(0);
                    Vector2 v2Closer = Vector2.Zero;
                    CalcCloserPoint(v2IntersectionPt.X, rectTiles.Top - 1, v2IntersectionPt.X, rectTiles.Bottom + 1, ref v2Closer);
                    SetPosition(v2Closer.X, v2Closer.Y);
                }
                return;
            }
            lineSide = new LWLine(rectTiles.Right, rectTiles.Top, rectTiles.Right, rectTiles.Bottom);
            v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineSide, ref v2IntersectionPt))
            {
                if (m_tilemapParent.IsTileBlocked_Left(intTileXIn + 1, intTileYIn) == false)
                {
                    SetXVelocity(0);
                    SetPosition(v2IntersectionPt.X + 1, GetYPos());
                }
                else
                {
                    SetYVelocity(0);
                    Vector2 v2Closer = Vector2.Zero;
                    CalcCloserPoint(v2IntersectionPt.X, rectTiles.Top - 1, v2IntersectionPt.X, rectTiles.Bottom + 1, ref v2Closer);
                    SetPosition(v2Closer.X, v2Closer.Y);
                }
                return;
            }

            SetYVelocity(0);
            SetXVelocity(0);
        }

        void OnCollision_Default(Rectangle rectHit)
        {
            LWLine lineToTest = new LWLine(m_v3LastPosition.X, m_v3LastPosition.Y, m_v3BasePosition.X, m_v3BasePosition.Y);
            LWLine lineTop = new LWLine(rectHit.Left, rectHit.Top, rectHit.Right, rectHit.Top);
            Vector2 v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineTop, ref v2IntersectionPt))
            {
                SetYVelocity(0);
                SetPosition(GetXPos(), v2IntersectionPt.Y - 1);
                return;
            }
            lineTop = new LWLine(rectHit.Left, rectHit.Bottom, rectHit.Right, rectHit.Bottom);
            v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineTop, ref v2IntersectionPt))
            {
                SetYVelocity(0);
                SetPosition(GetXPos(), v2IntersectionPt.Y + 1);
                return;
            }

            LWLine lineSide = new LWLine(rectHit.Left, rectHit.Top, rectHit.Left, rectHit.Bottom);
            v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineSide, ref v2IntersectionPt))
            {
                SetXVelocity(0);
                SetPosition(v2IntersectionPt.X - 1, GetYPos());
                return;
            }
            lineSide = new LWLine(rectHit.Right, rectHit.Top, rectHit.Right, rectHit.Bottom);
            v2IntersectionPt = Vector2.Zero;
            if (lineToTest.IntersectsLine(lineSide, ref v2IntersectionPt))
            {
                SetXVelocity(0);
                SetPosition(v2IntersectionPt.X + 1, GetYPos());
                return;
            }

            SetYVelocity(0);
            SetXVelocity(0);
        }

        /// <summary>
        /// Treats the diagonal as a line across the tile rectangle: NE and SW use top-left to
        /// bottom-right, SE and NW use bottom-left to top-right. If the line's Y at the object's X
        /// is smaller than the object's Y, the object moves to one pixel past the line and its Y
        /// velocity is zeroed. A line Y of exactly 0 counts as no hit. Returns whether the object
        /// was moved.
        /// </summary>
        bool OnCollision_Default_Diagonal(Rectangle rectHit, int intTileTypeIn)
        {
            LWLine lineToTest = new LWLine(m_v3LastPosition.X, m_v3LastPosition.Y, m_v3BasePosition.X, m_v3BasePosition.Y);
            LWLine lineToCheck = null;
            if (intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NE || intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SW)
            {
                lineToCheck = new LWLine(rectHit.Left, rectHit.Top, rectHit.Right, rectHit.Bottom);
            }
            else if (intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SE || intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NW)
            {
                lineToCheck = new LWLine(rectHit.Left, rectHit.Bottom, rectHit.Right, rectHit.Top);
            }
            else
            {
                return false;
            }
            float yPos = lineToCheck.CalcYAtX(m_v3BasePosition.X);
            if (yPos < m_v3BasePosition.Y && yPos != 0)
            {
                SetYVelocity(0);
                SetPosition(m_v3BasePosition.X, yPos + 1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same line test as OnCollision_Default_Diagonal, but a hit flips both velocity axes
        /// instead of zeroing Y.
        /// </summary>
        bool OnCollision_Rebound_Diagonal(Rectangle rectHit, int intTileTypeIn)
        {
            LWLine lineToTest = new LWLine(m_v3LastPosition.X, m_v3LastPosition.Y, m_v3BasePosition.X, m_v3BasePosition.Y);
            LWLine lineToCheck = null;
            if (intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NE || intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SW)
            {
                lineToCheck = new LWLine(rectHit.Left, rectHit.Top, rectHit.Right, rectHit.Bottom);
            }
            else if (intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SE || intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NW)
            {
                lineToCheck = new LWLine(rectHit.Left, rectHit.Bottom, rectHit.Right, rectHit.Top);
            }
            else
            {
                return false;
            }
            float yPos = lineToCheck.CalcYAtX(m_v3BasePosition.X);
            if(yPos < m_v3BasePosition.Y && yPos != 0)
            {
                InvertXVelocity();
                InvertYVelocity();
                SetPosition(m_v3BasePosition.X, yPos + 1);
                return true;
            }
            return false;
        }

        public void SetHitCheckTilemapParent(bool bIn)
        {
            m_bHitCheckTilemapParent = bIn;
        }

        public void SetControllingPlayerData(int intPlayerIndexIn)
        {
            m_intControllingPlayer = intPlayerIndexIn;
        }

        /// <summary>
        /// Holding the D-pad on an axis sets an acceleration of 0.1 toward that direction; left and
        /// up win when both directions are held, and releasing sets it to zero. Objects whose
        /// controlling player equals INVALID_DATA skip both input and friction.
        /// </summary>
        public void UpdatePlayerInput()
        {
            if (m_intControllingPlayer == LWDefs.INVALID_DATA) { return; }

            if (LWInputHandler.IsButtonDown((PlayerIndex)m_intControllingPlayer, Buttons.DPadLeft) == true)
            {
                SetXAcceleration(-0.1f);
            }
            else if (LWInputHandler.IsButtonDown((PlayerIndex)m_intControllingPlayer, Buttons.DPadRight) == true)
            {
                SetXAcceleration(0.1f);
            }
            else
            {
                SetXAcceleration(0.0f);
            }

            if (LWInputHandler.IsButtonDown((PlayerIndex)m_intControllingPlayer, Buttons.DPadUp) == true)
            {
                SetYAcceleration(-0.1f);
            }
            else if (LWInputHandler.IsButtonDown((PlayerIndex)m_intControllingPlayer, Buttons.DPadDown) == true)
            {
                SetYAcceleration(0.1f);
            }
            else
            {
                SetYAcceleration(0.0f);
            }

            ApplyFriction();
        }

        /// <summary>
        /// Moves each velocity component toward zero by that axis's friction amount. A zero
        /// component is left alone.
        /// </summary>
        public void ApplyFriction()
        {
            if (m_v3Velocity.X > 0.0f)
            {
                AdjustXVelocity(-m_v3Friction.X, true);
            }
            else if (m_v3Velocity.X < 0.0f)
            {
                AdjustXVelocity(m_v3Friction.X, true);
            }
            if (m_v3Velocity.Y > 0.0f)
            {
                AdjustYVelocity(-m_v3Friction.Y, true);
            }
            else if (m_v3Velocity.Y < 0.0f)
            {
                AdjustYVelocity(m_v3Friction.Y, true);
            }
        }

        /// <summary>
        /// An unknown weapon name changes nothing. Otherwise the old weapon object leaves the child
        /// list, and a new one is created from the weapon's template, given this object's ownership
        /// and parent, and placed at (10, -15). The definition is stored even if no object could be
        /// created, and the owning player's HUD is flagged for update.
        /// </summary>
        public override void SetWeaponByName(string strWeaponIn)
        {
            LWWeaponDef newWeaponDef = LWWeaponDef.FindWeaponDefByName(strWeaponIn);
            if (newWeaponDef == null) { return; }

            if (m_weaponObjectEquipped != null)
            {
                m_aChildObjects.Remove(m_weaponObjectEquipped);
            }

            LWBasicObject newWeaponObject = m_sceneParent.CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate(newWeaponDef.WeaponObjectTemplate), false);
            if (newWeaponObject != null)
            {
                m_weaponObjectEquipped = newWeaponObject;
                m_weaponObjectEquipped.PlayerOwnership = m_intPlayerOwnership;
                m_aChildObjects.Add(newWeaponObject);
                m_weaponObjectEquipped.SetPosition(10, -15);
                m_weaponObjectEquipped.SetParentObject(this);
            }

            m_weaponDefEquipped = newWeaponDef;

            if (LWGameplaySession.GetPlayer(m_intPlayerOwnership) != null)
            {
                LWGameplaySession.GetPlayer(m_intPlayerOwnership).ShouldUpdateHud = true;
            }
        }

        public LWWeaponDef GetWeapon()
        {
            return m_weaponDefEquipped;
        }

        /// <summary>
        /// Returns false without a weapon or while reloading. Each fire spawn is created 80 pixels
        /// above the weapon object, or above this object when there is no weapon object. Spawns
        /// marked attach-to-parent use offset (0, -80) with the weapon object as parent. The weapon
        /// object bounces and the reload countdown restarts at ReloadTime.
        /// </summary>
        public override bool OnFireWeapon()
        {
            if (m_weaponDefEquipped == null) { return false; }

            if (m_fWeaponReloadCountdown > 0.0f) { return false; }

            if (m_weaponDefEquipped.GetSpawnDefCount_OnFire() > 0)
            {
                LWBasicObject spawnSourceObj = (m_weaponObjectEquipped != null) ? m_weaponObjectEquipped : this;
                int intSpawnDefCount = m_weaponDefEquipped.GetSpawnDefCount_OnFire();
                for (int i = 0; i < intSpawnDefCount; i++)
                {
                    LWSpawnDef spawnDef = m_weaponDefEquipped.GetSpawnDefAtIndex_OnFire(i);
                    if (spawnDef != null)
                    {
                        if (spawnDef.AttachToParentObj)
                        {
                            m_sceneParent.CreateObjectsFromSpawnDef(spawnDef, 0, -80, m_tilemapParent, m_weaponObjectEquipped);
                        }
                        else
                        {
                            m_sceneParent.CreateObjectsFromSpawnDef(spawnDef, (int)spawnSourceObj.GetXPos(), (int)spawnSourceObj.GetYPos() - 80, m_tilemapParent, spawnSourceObj);
                        }
                    }
                }
            }

            if (m_weaponObjectEquipped != null)
            {
                m_weaponObjectEquipped.ApplyAnimationEffect_BounceBack(0.0f, 3.0f);
            }
            m_fWeaponReloadCountdown = m_weaponDefEquipped.ReloadTime;

            return true;
        }

        /// <summary>
        /// The weapon bobs while this object moves horizontally and the weapon object has no target
        /// position. The countdown drops by one per call, so a ReloadTime of 30 allows the next
        /// shot 30 calls later. On the call where it reaches zero, a reload particle is attached to
        /// this object.
        /// </summary>
        public void UpdateWeapon()
        {
            if (m_weaponObjectEquipped != null)
            {
                if (m_weaponObjectEquipped.HasTargetPosition() == false)
                {
                    if (GetXVelocity() != 0.0f)
                    {
                        m_weaponObjectEquipped.ApplyAnimationEffect_BounceBack(0, -2);
                    }
                }
            }

            if (m_fWeaponReloadCountdown > 0.0f)
            {
                m_fWeaponReloadCountdown--;
                if (m_fWeaponReloadCountdown <= 0.0f)
                {
                    // A fresh spawn definition with a 30-tick maximum lifetime is built for each
                    // reload particle.
                    LWSpawnDef spawnDefReload = new LWSpawnDef("ES7_Particle_Reload_01");
                    spawnDefReload.LifetimeMax = 30;

                    LWBasicObject particleObj = m_sceneParent.GetTilemap_FG().AddParticleFromTemplate(spawnDefReload, 0, 0);
                    if (particleObj != null)
                    {
                        AddAttachedObject(particleObj);
                    }
                }
            }
        }

        public override bool IsWeaponEquipped(string strNameIn)
        {
            if (m_weaponDefEquipped == null) { return false; }
            // An empty name matches any equipped weapon.
            if (strNameIn == "") { return true; }

            return (m_weaponDefEquipped.InternalName == strNameIn);
        }

        public override bool IsInvincible()
        {
            return (m_intInvincibilityTimer > 0);
        }

        public override bool IsInvulnerable()
        {
            return (m_intInvulnerabilityTimer > 0);
        }

        /// <summary>
        /// Each active tick uses up one unit of the timer and emits a sparkle at a random offset
        /// around the object, drawn with bounds 50 and -50 on each axis.
        /// </summary>
        public void UpdateInvincibility(GameTime gameTimeIn)
        {
            if (m_intInvincibilityTimer <= 0) { return; }

            m_intInvincibilityTimer--;

            if(m_spawndefSparkles == null)
            {
                m_spawndefSparkles = new LWSpawnDef("EI2_Particle_Invincibility_01");
                m_spawndefSparkles.LifetimeMax = 30;
                m_spawndefSparkles.LifetimeMin = 10;
                m_spawndefSparkles.Likelihood = 20;
            }

            int intRandX = (int)GetXPos() + LWRandomizer.GetRandomNumber(50, -50);
            int intRandY = (int)GetYPos() + LWRandomizer.GetRandomNumber(50, -50);

            m_sceneParent.AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, m_spawndefSparkles, intRandX, intRandY);
        }

        /// <summary>
        /// Blinks by toggling visibility whenever the remaining ticks are a multiple of 7, so from
        /// 200 it toggles at 196, 189 and so on. The final Unhide at zero leaves the object visible
        /// whatever the number of toggles.
        /// </summary>
        public void UpdateInvulnerability(GameTime gameTimeIn)
        {
            if (m_intInvulnerabilityTimer <= 0) { return; }

            m_intInvulnerabilityTimer--;

            if (m_intInvulnerabilityTimer % 7 == 0)
            {
                if (IsHidden())
                {
                    Unhide();
                }
                else
                {
                    Hide();
                }
            }

            if (m_intInvulnerabilityTimer <= 0)
            {
                Unhide();
            }
        }

        /// <summary>
        /// Per-frame update. Collision detection follows UpdateMovement and uses the last and
        /// current base positions, children update after their parent, and the protection timers
        /// tick last.
        /// </summary>
        public override void UpdateObject(GameTime GameTimeIn)
        {
            UpdatePlayerInput();
            UpdateMovement();
            UpdateCollisionDetection();
            UpdateWeapon();
            UpdateGFXTrails();

            if (m_spriteManager != null)
            {
                // Any nonzero velocity selects the Running animation; otherwise the default idle
                // animation plays.
                if (GetXVelocity() != 0.0f || GetYVelocity() != 0.0f)
                {
                    SetCurrentAnimation("Running");
                }
                else
                {
                    SetCurrentAnimation(m_strDefaultIdle);
                }

                m_spriteManager.Update(GameTimeIn);
                // Particles requested by the current animation go to the tilemap parent, or to the
                // main scene's foreground tilemap when there is none.
                LWSpawnDef SpawnDef = m_spriteManager.GetAnimationParticlesSpawnDef();
                if (SpawnDef != null)
                {
                    if (SpawnDef.CalcShouldSpawn())
                    {
                        if (m_tilemapParent != null)
                        {
                            m_tilemapParent.AddParticleFromTemplate(SpawnDef, (int)GetXPos(), (int)GetYPos());
                        }
                        else
                        {
                            LWUIManager.MainGameScene.GetTilemap_FG().AddParticleFromTemplate(SpawnDef, (int)GetXPos(), (int)GetYPos());
                        }
                    }
                }
            }

            UpdateAttachmentCountdown();
            UpdateDestructionTimer();          

            // The child count is read once, before the loop starts.
            int intObjectCount = m_aChildObjects.Count();
            for (int i = 0; i < intObjectCount; i++)
            {
                m_aChildObjects[i].UpdateObject(GameTimeIn);
            } 

            UpdateAI();
            UpdateSpawnDefs();
            UpdateInvincibility(GameTimeIn);
            UpdateInvulnerability(GameTimeIn);
        }
    }
}
