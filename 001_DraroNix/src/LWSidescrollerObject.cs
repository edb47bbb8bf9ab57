/*
 * Gives a game object gravity-based platform movement on a tilemap, driven once per frame by
 * UpdateObject. UpdateObject runs player input, movement, tile collision, camera bounds, weapon,
 * children, animation, AI and timers in that order. m_tileAtop is the shared ground state:
 * UpdateCollisionDetection clears it each frame and sets it again when the object rests on a
 * blocked or diagonal tile, and movement, jumping and animation choice all read it. Because
 * movement runs before collision, UpdateMovement sees the ground found in the previous frame and
 * adds gravity only when there was none.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DraroNix
{
    /// <summary>
    /// This defines a game object that is capable of sidescroller-style movement, i.e. capable of being influenced by gravity.
    /// </summary>
    public class LWSidescrollerObject : LWGameObject
    {
        /// <summary>
        /// The tile supporting the object, or null while airborne; a non-null value stops gravity
        /// in UpdateMovement and selects ground animations in UpdateObject.
        /// </summary>
        protected LWTilemapObject m_tileAtop;
        public LWTilemapObject TileATop
        {
            get
            {
                return m_tileAtop;
            }
            set
            {
                m_tileAtop = value;
            }
        }

        public LWSidescrollerObject(LWGameScene parentGameSceneIn, string strInternalNameIn, LWObjectTemplate templateIn) : base(parentGameSceneIn, strInternalNameIn, templateIn)
        {
            m_tileAtop = null;
            m_objectType = LWDefs.OBJECT_TYPES.SIDESCROLLER_OBJ;
        }

        public override void ClearAll()
        {
            m_tileAtop = null;
            ClearGameObjectData();
            ClearBasicObjectData();
        }

        public override LWDefs.OBJECT_TYPES GetObjectType()
        {
            return LWDefs.OBJECT_TYPES.SIDESCROLLER_OBJ;
        }

        public override void UpdateMovement()
        {
            // Records where the object was before this frame's movement, copied component by
            // component from the base position.
            m_v3LastPosition.X = m_v3BasePosition.X;
            m_v3LastPosition.Y = m_v3BasePosition.Y;
            m_v3LastPosition.Z = m_v3BasePosition.Z;

            // Horizontal acceleration, set from input in UpdatePlayerInput, is added to velocity
            // before gravity and friction act.
            this.AdjustXVelocity(m_v3Acceleration.X, false);

            // Check the tile at our current position; if it's a blocked tile,
            // apply the blocked-tile object rule
            if (GetCurrentAnimation() != "Jumping" && m_tilemapParent != null)
            {
                // Unless the Jumping animation is playing, being inside a blocked tile at the base
                // position applies the blocked-tile object rule to this object, passing the tile.
                LWTilemapObject tileObjectUp = m_tilemapParent.GetTilemapObjectAtPosition((int)(m_v3BasePosition.X), (int)(m_v3BasePosition.Y));
                if (tileObjectUp != null && tileObjectUp.IsBlockedTile())
                {
                    this.ApplyObjectRule(LWDefs.OBJRULE_ON_HIT_BLOCKED_TILE, tileObjectUp);
                }
            }

            this.AdjustYVelocity(m_v3Acceleration.Y, false);

            // A zero X velocity changes neither flag, so the object keeps facing the way it last
            // moved.
            if (m_v3Velocity.X < 0)
            {
                this.FlipHorizontal = true;
            }
            if (m_v3Velocity.X > 0)
            {
                this.FlipHorizontal = false;
            }

            // If our object currently has an incline tile atop it, keep it on the slope.
            // Standard tile types are ignored, as they don't affect positioning
            if (m_tileAtop != null && m_tileAtop.GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SE)
            {
                // Only the BLOCKED_DIAG_SE slope is followed here. Its surface line runs from the
                // tile's bottom-left to its top-right corner, and a non-zero Y on that line at the
                // object's X puts the object at that Y plus one with vertical speed stopped, so it
                // rides the slope.
                Rectangle rectTileBounds = m_tilemapParent.GetTileRectAtPosition((int)(m_tileAtop.GetXPos()), (int)(m_tileAtop.GetYPos()));
                LWLine lineRight = new LWLine(rectTileBounds.Left, rectTileBounds.Bottom, rectTileBounds.Right, rectTileBounds.Top);
                float YatX = lineRight.CalcYAtX(GetXPos());
                if (YatX != 0)
                {
                    SetYVelocity(0);
                    SetPosition(GetXPos(), YatX + 1);
                }
            }

            // apply gravity while there is nothing beneath us
            if (m_tileAtop == null)
            {
                // Gravity adds 0.5 to Y velocity each airborne frame; positive Y is downward,
                // matching the -10 jump velocity and the Falling test in UpdateObject.
                this.AdjustYVelocity(0.5f, false);
            }
            this.ApplyFriction();
            
            this.AdjustXPos(m_v3Velocity.X);
            this.AdjustYPos(m_v3Velocity.Y);

            UpdateMovementTowardsTargetPosition();
            RecalcDirection();
            UpdateAutoFlippingBasedOnSpeed();
            // m_v3Position is refreshed here because UpdateCollisionDetection, run next in
            // UpdateObject, samples tiles at it.
            m_v3Position = GetPostion();

            // If we've stopped inside a tilemap zone, inform the AI of any attached objects
            if (m_tilemapParent != null)
            {
                // Attached objects with an AI brain are told on every frame the object stands
                // still inside a zone, not only the first such frame.
                LWTilemapZone curZone = m_tilemapParent.GetTilemapZoneAtPosition(this.GetXPos(), this.GetYPos());
                if( curZone != null && IsMoving() == false )
                {
                    for (int i = 0; i < m_aAttachedObjects.Count(); i++)
                    {
                        LWBasicObject obj = m_aAttachedObjects[i];
                        if (obj.AIBrain != null)
                        {
                            obj.AIBrain.InformAI_ParentObjStopsInZone(curZone, this);
                        }
                    }
                }
            }

            // Process any scaling velocity on this object
            if (m_fScaleVelocity != 0)
            {
                // Scale changes by m_fScaleVelocity each frame; for example, 0.02 takes a scale of
                // 1 to 1.2 over 10 frames.
                SetScale(GetScale() + m_fScaleVelocity);
            }

            this.CheckDestructionBounds();
            this.CalcAdjustedBoundingBox();
        }

        private void OnCollision_Rebound(Rectangle rectHit)
        {
            // Picks the tile edge nearest the base position, with ties going to top, then bottom,
            // right and left. Example: Top 100, Bottom 132, Left 64 and Right 96 with the object
            // at (70,102) give distances 2, 30, 26 and 6, so it is a top hit.
            int diffTop = Math.Abs(rectHit.Top - (int)(m_v3BasePosition.Y));
            int diffBottom = Math.Abs(rectHit.Bottom - (int)(m_v3BasePosition.Y));
            int diffRight = Math.Abs(rectHit.Right - (int)(m_v3BasePosition.X));
            int diffLeft = Math.Abs(rectHit.Left - (int)(m_v3BasePosition.X));

            if (diffTop <= diffBottom && diffTop <= diffRight && diffTop <= diffLeft)
            {    // hit at the top
                // Y velocity is forced negative to send the object upward, and it is placed one
                // pixel above the tile, outside its rectangle.
                SetYVelocity(Math.Abs(GetYVelocity()) * -1);
                SetPosition(GetPostion().X, rectHit.Top - 1);
            }
            else if (diffBottom <= diffTop && diffBottom <= diffRight && diffBottom <= diffLeft)
            {    // hit at the bottom
                // Downward bounce, with the object placed one pixel below the tile.
                SetYVelocity(Math.Abs(GetYVelocity()));
                SetPosition(GetPostion().X, rectHit.Bottom + 1);
            }
            else if (diffRight <= diffTop && diffRight <= diffBottom && diffRight <= diffLeft)
            {    // hit at the right
                // Rightward bounce, with the object placed one pixel right of the tile.
                SetXVelocity(Math.Abs(GetXVelocity()));
                SetPosition(rectHit.Right + 1, GetPostion().Y);
            }
            else if (diffLeft <= diffTop && diffLeft <= diffRight && diffLeft <= diffBottom)
            {    // hit at the left
                // Each key is the edge distance minus the speed on that axis, and the smaller key
                // chooses between bouncing up over the top and being pushed back left. Example:
                // diffTop 5 with Y velocity 2 gives 3, and diffLeft 4 with X velocity 3 gives 1,
                // so the object is pushed left.
                float yKey = diffTop - GetYVelocity();
                float xKey = diffLeft - GetXVelocity();
                if (yKey < xKey )
                {
                    SetYVelocity(Math.Abs(GetYVelocity()) * -1);
                    SetPosition(GetPostion().X, rectHit.Top - 1);
                }
                else
                {
                    SetXVelocity(Math.Abs(GetXVelocity()) * -1);
                    SetPosition(rectHit.Left - 1, GetPostion().Y);
                }
            }
            else
            {        // nothing. 
                SetYVelocity(GetYVelocity() * -1);
                SetXVelocity(GetXVelocity() * -1);
            }
        }

        public override void OnCollision_Default(ref LWTilemapObject tileIn, int intTileXIn, int intTileYIn)
        {
            Vector2 vector2Dest = Vector2.Zero;
            // CalcSideOfTileHit returns the side of the tile that was hit and fills vector2Dest
            // with the point the branches below place the object beside.
            int intSide = this.CalcSideOfTileHit(ref tileIn, ref vector2Dest, ref intTileXIn, ref intTileYIn, null);
            

            if (intSide == (int)LWDefs.SIDE_OF_RECTANGLE.TOP)
            {
                // hit the top of the tile

                if (GetCurrentAnimation() == "Buttstomp" && tileIn.ObjectTemplate != null)
                {
                    // A buttstomp onto a tile that has a template deals 10 damage at the object's
                    // position and plays one of two break sounds.
                    tileIn.AdjustCurHP(-10, (int)(m_v3BasePosition.X), (int)(m_v3BasePosition.Y));
                    int randSound = LWRandomizer.GetRandomNumber(2, 0);
                    // A result of 0 picks the first sound and any other result picks the second.
                    if (randSound == 0)
                    {
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_BreakBrick_1");
                    }
                    else
                    {
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_BreakBrick_2");
                    }

                    // Holding down on the d-pad, left stick or keyboard keeps the stomp going: -3
                    // is added to Y velocity and the method returns before landing. Nulling tileIn
                    // through ref clears the caller's variable, so the final rule pass in
                    // UpdateCollisionDetection skips this tile.
                    if ((LWInputHandler.IsButtonDown((PlayerIndex)PlayerOwnership, Microsoft.Xna.Framework.Input.Buttons.DPadDown)) || (LWInputHandler.IsButtonDown((PlayerIndex)PlayerOwnership, Microsoft.Xna.Framework.Input.Buttons.LeftThumbstickDown)) || LWInputHandler.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down))
                    {
                        this.AdjustYVelocity(-3f, false);
                        tileIn = null;
                        this.SetCurrentAnimation("Buttstomp");
                        return;
                    }
                }

                // Only downward speed is cancelled on landing; upward speed is kept.
                if (GetYVelocity() > 0)
                {
                    SetYVelocity(0);
                }
                // The object is placed one pixel above the point from CalcSideOfTileHit.
                SetPosition(vector2Dest.X, vector2Dest.Y - 1);

                // While Jumping plays, the tile is not recorded as ground, so gravity keeps
                // applying.
                if (GetCurrentAnimation() != "Jumping")
                {
                    this.SetTileATop(tileIn);
                }
            }
            else if (intSide == (int)LWDefs.SIDE_OF_RECTANGLE.BOTTOM)
            {
                // hit the bottom of the tile

                if (GetCurrentAnimation() == "Doublejump" && tileIn.ObjectTemplate != null)
                {
                    // A Doublejump that strikes a templated tile from below does the same damage
                    // and plays the same sounds as a buttstomp.
                    tileIn.AdjustCurHP(-10, (int)(m_v3BasePosition.X), (int)(m_v3BasePosition.Y));
                    int randSound = LWRandomizer.GetRandomNumber(2, 0);
                    if (randSound == 0)
                    {
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_BreakBrick_1");
                    }
                    else
                    {
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_BreakBrick_2");
                    }

                    if ((LWInputHandler.IsButtonDown((PlayerIndex)PlayerOwnership, Microsoft.Xna.Framework.Input.Buttons.DPadDown)) || (LWInputHandler.IsButtonDown((PlayerIndex)PlayerOwnership, Microsoft.Xna.Framework.Input.Buttons.LeftThumbstickDown)) || LWInputHandler.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down))
                    {
                        // With down held, -3 is added to Y velocity and the bottom snap is
                        // skipped; unlike the top case, tileIn is left unchanged.
                        this.AdjustYVelocity(-3f, false);
                        return;
                    }
                }

                // Only upward speed is stopped on a head bump, and the object is placed one pixel
                // below the given point.
                if (this.GetYVelocity() < 0)
                {
                    SetYVelocity(0);
                }
                SetPosition(vector2Dest.X, vector2Dest.Y + 1);
            }
            else if (intSide == (int)LWDefs.SIDE_OF_RECTANGLE.LEFT)
            {
                // hit the left side of the tile
                SetXVelocity(0);
                // Horizontal speed stops and the object is put one pixel outside the wall; if
                // there is an AI brain, it is told through onHitWall.
                SetPosition(vector2Dest.X - 1, vector2Dest.Y);
                if (m_AIBrain != null)
                {
                    m_AIBrain.onHitWall();
                }
            }
            else if (intSide == (int)LWDefs.SIDE_OF_RECTANGLE.RIGHT)
            {
                // hit the right side of the tile
                SetXVelocity(0);
                // Mirror of the left case, one pixel to the right.
                SetPosition(vector2Dest.X + 1, vector2Dest.Y);
                if (m_AIBrain != null)
                {
                    m_AIBrain.onHitWall();
                }
            }
            else
            {
                // Unknown side
                // ( this will likely only occur on a diagonal )
                Rectangle rectTile = tileIn.CalcAdjustedBoundingBox();
                // The object is set on top of the tile's adjusted bounding box with vertical speed
                // stopped.
                SetYVelocity(0);
                SetPosition(GetPostion().X, rectTile.Top - 1);
            }
        }

        private bool OnCollision_Default_Diagonal(Rectangle rectHit, int intTileTypeIn)
        {
            LWLine tileHitLine = null;

            // NE and SW tiles use the top-left to bottom-right diagonal, and SE and NW use
            // bottom-left to top-right; any other type is not a slope and returns false.
            if (intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NE || intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SW)
            {
                tileHitLine = new LWLine(rectHit.Left, rectHit.Top, rectHit.Right, rectHit.Bottom);
            }
            else if (intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_SE || intTileTypeIn == (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NW)
            {
                tileHitLine = new LWLine(rectHit.Left, rectHit.Bottom, rectHit.Right, rectHit.Top);
            }
            else
            {
                return false;
            }

            float yFromAcceptablePath = tileHitLine.CalcYAtX(m_v3BasePosition.X);
            // The object is snapped only when the line's Y at its X is above it (a smaller Y) and
            // non-zero. It then moves to that Y plus one with vertical speed stopped, and true
            // lets the caller record the tile as ground. Example: a line Y of 112 with the object
            // at 115 moves it to 113.
            if (yFromAcceptablePath < m_v3BasePosition.Y && yFromAcceptablePath != 0)
            {
                SetYVelocity(0);
                SetPosition(m_v3BasePosition.X, yFromAcceptablePath + 1);
                return true;
            }

            return false;
        }

        public void UpdateCollisionDetection()
        {
            // ===== PICKUPS =====
            if (m_bHitCheckObjectsNextFrame == true)
            {
                // Pickup and enemy layers are hit-checked only on every other call, toggled by
                // m_bHitCheckObjectsNextFrame.
                HitCheckPickupLayer();
                HitCheckEnemyLayer();
                m_bHitCheckObjectsNextFrame = false;
            }
            else
            {
                m_bHitCheckObjectsNextFrame = true;
            }

            // Ground is dropped every frame and must be found again below, so walking off a ledge
            // leaves m_tileAtop null and brings gravity back on the next frame.
            m_tileAtop = null;
            LWTilemapObject tileObject = null;

            // ===== TILEMAP COLLISION =====
            if (m_bHitCheckTilemapParent == true && m_tilemapParent != null)
            {
                // Tiles are sampled at m_v3Position, which UpdateMovement refreshed after moving.
                tileObject = m_tilemapParent.GetTilemapObjectAtPosition((int)(m_v3Position.X), (int)(m_v3Position.Y));
                bool bDiagonalHit;
                bool bDiagonalHitBelow;
                if (tileObject != null)
                {
                    if (tileObject.GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED)
                    {
                        switch (m_intCollisionBehavior)
                        {
                            case (int)LWDefs.COLLISION_BEHAVIORS.REBOUND:
                                // REBOUND objects bounce off the blocked tile and still go on to
                                // the check below.
                                OnCollision_Rebound(m_tilemapParent.GetTileRectAtPosition((int)(m_v3Position.X), (int)(m_v3Position.Y)));
                                break;
                            case (int)LWDefs.COLLISION_BEHAVIORS.DEFAULT:
                                // When the tile has a sprite manager and a rule is set, DEFAULT
                                // objects first apply the rule to the tile, then resolve the hit
                                // and return, skipping the below check and the final rule pass.
                                if (tileObject.SpriteManager != null && m_strObjRuleToApply != "")
                                {
                                    tileObject.ApplyObjectRule(m_strObjRuleToApply, this);
                                }
                                OnCollision_Default(ref tileObject,
                                                    m_tilemapParent.GetTileFromWorldPos_X((int)(m_v3Position.X)),
                                                    m_tilemapParent.GetTileFromWorldPos_Y((int)(m_v3Position.Y)));
                                return;
                        }
                    }
                    // also perform the equation if the player is hitting a diagonal block head-on...
                    else if (tileObject.GetTileType() >= (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NE && tileObject.GetTileType() <= (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NW)
                    {
                        // The range test depends on the diagonal tile types lying contiguously
                        // from BLOCKED_DIAG_NE to BLOCKED_DIAG_NW in TILE_TYPE.
                        bDiagonalHit = OnCollision_Default_Diagonal(m_tilemapParent.GetTileRectAtPosition((int)(m_v3Position.X), (int)(m_v3Position.Y)), tileObject.GetTileType());
                        // A slope the object was snapped onto becomes its ground unless it is
                        // mid-jump.
                        if (bDiagonalHit == true && this.GetCurrentAnimation() != "Jumping")
                        {
                            SetTileATop(tileObject);
                        }
                    }
                }

                // When the object is not rising and has no ground yet, the tile one pixel below is
                // checked, so it can stand on a surface it touches without overlapping it.
                if (this.GetYVelocity() >= 0 && TileATop == null)
                {
                    tileObject = m_tilemapParent.GetTilemapObjectAtPosition((int)(m_v3Position.X), (int)(m_v3Position.Y) + 1);
                    if (tileObject != null && tileObject != m_tileAtop)
                    {
                        if (tileObject.GetTileType() == (int)LWTilemapObject.TILE_TYPE.BLOCKED)
                        {
                            switch (m_intCollisionBehavior)
                            {
                                case (int)LWDefs.COLLISION_BEHAVIORS.REBOUND:
                                    // REBOUND objects ignore the tile below.
                                    break;
                                case (int)LWDefs.COLLISION_BEHAVIORS.DEFAULT:
                                    // Unlike the hit at the object's own position, the tile below
                                    // is recorded as ground first, and OnCollision_Default then
                                    // still resolves the side and may move the object.
                                    if (this.GetCurrentAnimation() != "Jumping")
                                    {
                                        SetTileATop(tileObject);
                                    }
                                    OnCollision_Default(ref tileObject,
                                                        m_tilemapParent.GetTileFromWorldPos_X((int)(m_v3Position.X)),
                                                        m_tilemapParent.GetTileFromWorldPos_Y((int)(m_v3BasePosition.Y) + 1));
                                    break;
                            }
                        }
                        else if (tileObject.GetTileType() >= (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NE && tileObject.GetTileType() <= (int)LWTilemapObject.TILE_TYPE.BLOCKED_DIAG_NW)
                        {
                            // Same slope handling, using the rectangle of the tile one pixel
                            // below.
                            bDiagonalHitBelow = OnCollision_Default_Diagonal(m_tilemapParent.GetTileRectAtPosition((int)(m_v3Position.X), (int)(m_v3Position.Y) + 1), tileObject.GetTileType());
                            if (bDiagonalHitBelow == true && this.GetCurrentAnimation() != "Jumping")
                            {
                                SetTileATop(tileObject);
                            }
                        }
                    }
                }
            }

            // The last tile looked up receives the object rule when one is set. This is the tile
            // below if that check ran, even if it found none, and otherwise the tile at the
            // position. A buttstomp that nulled it through ref leaves nothing here.
            if (tileObject != null)
            {
                if (m_strObjRuleToApply != "")
                {
                    tileObject.ApplyObjectRule(m_strObjRuleToApply, this);
                }
            }
        }

        /// <summary>
        /// Allows another control mechanism to piggyback on top of a given single-player object
        /// (used for 2-player mode)
        /// </summary>
        /// <param name="intPlayerIndexIn">The player index to switch control to</param>
        public void SetControllingPlayerData(int intPlayerIndexIn)
        {
            // UpdatePlayerInput reads buttons for this index, and INVALID_DATA turns input off.
            m_intControllingPlayer = intPlayerIndexIn;
        }

        public void UpdatePlayerInput()
        {
            if (m_intControllingPlayer == LWDefs.INVALID_DATA)
            {
                return;
            }

            // Left wins when both directions are held; releasing both sets acceleration to 0,
            // leaving friction and the adjustment below to slow the object.
            if (LWInputHandler.IsButtonDown((PlayerIndex)m_intControllingPlayer, Buttons.DPadLeft))
            {
                this.SetXAcceleration(-3.5f);
            }
            else if (LWInputHandler.IsButtonDown((PlayerIndex)m_intControllingPlayer, Buttons.DPadRight))
            {
                this.SetXAcceleration(3.5f);
            }
            else
            {
                SetXAcceleration(0f);
            }

            // MOVEMENT (UP)
            if (LWInputHandler.WasButtonPressed((PlayerIndex)m_intControllingPlayer, Buttons.A) && 
                this.GetYVelocity() == 0)
            {
                // A jump needs a fresh A press and a Y velocity of exactly 0. Ground is cleared
                // first because UpdateMovement runs later this frame and would otherwise skip
                // gravity and could zero the new velocity while following a slope.
                this.SetTileATop(null);
                SetYVelocity(-10);
            }

            // VELOCITY SYNCHRONIZATION
            if (m_v3Velocity.X > 0)
            {
                // X velocity is moved 1 toward zero each frame, on top of the friction in
                // UpdateMovement.
                this.AdjustXVelocity(-1f, true);
            }
            else if (m_v3Velocity.X < 0)
            {
                this.AdjustXVelocity(1f, true);
            }

        }
        
        public override void UpdateObject(GameTime GameTimeIn)
        {
            // Input comes before movement and movement before collision: the acceleration set here
            // is used in UpdateMovement, and collision samples the position UpdateMovement leaves.
            UpdatePlayerInput();
            UpdateMovement();
            UpdateCollisionDetection();
            UpdateMovementBoundsFromCamera();
            CheckMovementBounds();

            UpdateWeapon();

            // Children are updated after the parent has moved and been bounded this frame.
            for (int i = 0; i < m_aChildObjects.Count(); i++)
            {
                m_aChildObjects[i].UpdateObject(GameTimeIn);
            }

            UpdateGFXTrails();

            if (m_spriteManager != null)
            {
                // set our current animation
                if (TileATop != null)
                {
                    // On the ground, Running plays while moving horizontally and the default idle
                    // otherwise. In the air, falling switches to Falling unless Doublejump or
                    // Buttstomp is playing, and rising keeps the current animation.
                    if (GetXVelocity() != 0)
                    {
                        SetCurrentAnimation("Running");
                    }
                    else
                    {
                        SetCurrentAnimation(m_strDefaultIdle);
                    }
                }
                else
                {
                    if (GetYVelocity() > 0 && GetCurrentAnimation() != "Doublejump" && GetCurrentAnimation() != "Buttstomp")
                    {
                        SetCurrentAnimation("Falling");
                    }
                }
                m_spriteManager.Update(GameTimeIn);

                // Particles from the current animation's spawn definition appear at the object's
                // position whenever CalcShouldSpawn allows.
                LWSpawnDef spawnDefTest = m_spriteManager.GetAnimationParticlesSpawnDef();
                if (spawnDefTest != null && m_tilemapParent != null)
                {
                    if (spawnDefTest.CalcShouldSpawn())
                    {
                        m_tilemapParent.AddParticleFromTemplate(spawnDefTest, (int)(GetXPos()), (int)(GetYPos()));
                    }
                }
            }

            this.UpdateAttachmentCountdown();
            this.UpdateDestructionTimer();

            UpdateAI();
            UpdateInvincibility(GameTimeIn);
            UpdateInvulnerability(GameTimeIn);

            if (m_PowerupData_Roulette != null)
            {
                if (m_PowerupData_Roulette.AdvanceTimer(GameTimeIn) == true)
                {
                    // Each time the roulette timer elapses, all child objects are removed, not
                    // only the previous icon. An icon from the next template is then created,
                    // attached, given a Y of -25 and loaded.
                    string strNextTemplate = m_PowerupData_Roulette.GetNextIconTemplate();
                    m_aChildObjects.Clear();
                    LWGameObject objRouletteIcon = (LWGameObject)(m_sceneParent.CreateObjectFromTemplate(
                        LWObjectTemplateLibrary.FindTemplate(strNextTemplate), false));
                    AddChildObject(objRouletteIcon);
                    objRouletteIcon.SetYPos(-25);
                    objRouletteIcon.LoadContent(LWFileManager.ContentManager);
                }
            }

        }

        public void SetTileATop(LWTilemapObject tileIn)
        {
            // Landing resets the double-jump count to 0 unless m_intDoubleJumpsMax is
            // INVALID_DATA; passing null changes nothing else.
            m_tileAtop = tileIn;
            if (m_tileAtop != null)
            {
                if (m_intDoubleJumpsMax != LWDefs.INVALID_DATA)
                {
                    m_intDoubleJumps = 0;
                }
            }
        }

        public override void SetAttachmentParentObject(LWBasicObject objectIn)
        {
            // Setting the current tile again reapplies the double-jump reset before the base class
            // attaches the object to its parent.
            this.SetTileATop(this.TileATop);
            base.SetAttachmentParentObject(objectIn);
        }

    }
}
