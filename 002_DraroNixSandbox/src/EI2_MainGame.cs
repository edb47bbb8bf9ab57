/*
 * Runs one level of a side-scroller for up to four local heroes. The constructor sizes the tilemap
 * layers and the spawn definitions, Initialize builds the four hero objects, and LoadScene gives
 * each ready player's hero its character and start spot, then builds or tears down the boss. Each
 * Update then refreshes the HUD, dispatches input per player, and drops objects from the sky. It
 * also runs the stopwatch bonus with its sundial indicator, the flying cat, snow, the boss,
 * buttstomp knockback and the win/lose state machine. SetGameplayStatus and SendMessage react to
 * status changes and to the boss remote being grabbed, and ResetES7GameData returns to the main
 * menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using DraroNix;
using Microsoft.Xna.Framework.Input;

namespace DraroNixSandbox
{
    // a class that manages data related to the game in progress
    class EI2_MainGame : LWGameScene
    {
        /// <summary>
        /// Indexed by player slot 0 to 3. Initialize fills every slot, LoadScene shows or hides
        /// each one by its player's readiness, and Update and the input handlers index it directly
        /// with player numbers.
        /// </summary>
        public LWGameObject[] m_aHeroGameObjs;

        /// <summary>
        /// Only one flying cat exists at a time; Update creates it when this is null and clears it
        /// once the object reports destroyed.
        /// </summary>
        private LWGameObject m_gameobjFlyingCat;
        /// <summary>
        /// Flipped each time a cat is destroyed, so successive cats cross the level in opposite
        /// directions; it starts false, so the first cat enters from the right edge heading left.
        /// </summary>
        private bool m_bFlyingCatIsMovingToTheRight;
        /// <summary>
        /// Kept apart from the cat so a crate that survives a pass is reused; a new crate is made
        /// and attached only when this is null or destroyed.
        /// </summary>
        private LWGameObject m_gameobjFlyingCatsCrate;
        /// <summary>
        /// Non-null while a time bonus is in the level; it blocks a second one from spawning and
        /// tells the sundial HUD to show.
        /// </summary>
        private LWGameObject m_gameobjStopwatch;
        /// <summary>
        /// Looked up in Update on first use and cached from then on.
        /// </summary>
        private LWUIObject m_uiobjSundialHUD;
        /// <summary>
        /// Counts down once per unpaused, in-progress Update; at zero or below a stopwatch may
        /// spawn.
        /// </summary>
        private int m_intStopwatchCountdown;
        /// <summary>
        /// Reload value for the stopwatch countdown after each stopwatch is gone; it grows by 200
        /// each time, so the gaps run 500, then 800, 1000, 1200 and so on.
        /// </summary>
        private int m_intTimeUntilNextStopwatch;

        /// <summary>
        /// Climbs toward 30 in Update and drops to 3 when a combo completes.
        /// </summary>
        private float m_fRandLikelihoodOfFallingObjs;
        /// <summary>
        /// Reload value for the drop countdown; LoadScene sets it from the hero count and triples
        /// it in the boss scene.
        /// </summary>
        private int intMaxTimeUntilNextObjectFalls;
        /// <summary>
        /// Counts down on every Update, paused or not; a drop happens only when it is at or below
        /// zero in an unpaused, in-progress scene, and the drop reloads it.
        /// </summary>
        private int intCurTimeUntilNextObjectFalls;
        /// <summary>
        /// Holds back the big blue toy until it goes negative; it is reset to 1500 after each big
        /// toy and on each scene load.
        /// </summary>
        private int m_intTimeUntilNextBigToy;

        /// <summary>
        /// Holds LWDefs.INVALID_DATA while idle; victory sets it to 500, and it is counted down
        /// before the stats window opens.
        /// </summary>
        private int m_intVictoryTextCountdown;
        /// <summary>
        /// Defeat sets it to 400; the stats window opens when it reaches exactly zero.
        /// </summary>
        private int m_intTimeUpTextCountdown;

        /// <summary>
        /// Three-puff smoke burst spawned above a hero each time a weapon actually fires.
        /// </summary>
        public LWSpawnDef m_spawndefPoofOfSmoke;
        public LWSpawnDef m_spawndefSnow;
        /// <summary>
        /// Decided per scene in LoadScene; while true, Update spawns snow flakes at random.
        /// </summary>
        public bool m_bSpawnSnow;
        public LWSpawnDef m_spawndefKevinsSpark;

        /// <summary>
        /// Only destroyed and nulled here, in LoadScene's teardown branch; this class never creates
        /// it.
        /// </summary>
        private LWGameObject m_objKevinsRibs;
        private LWGameObject m_objKevinsHead;
        private LWGameObject m_objKevinsEyes;
        /// <summary>
        /// Non-null means the boss fight is active. That drives the boss HP bar, stops big toys
        /// from dropping, and lets destroying this object win the level.
        /// </summary>
        public LWGameObject m_objKevinsHeart;
        private LWGameObject m_objKevinsChest_Left;
        private LWGameObject m_objKevinsChest_Right;
        private LWGameObject m_objKevinsFist_Left;
        private LWGameObject m_objKevinsFist_Right;
        private LWGameObject m_objKevinsRemote;
        /// <summary>
        /// Length of the window in which the heart can be shot; SendMessage sets it to 500 and
        /// Update counts it down.
        /// </summary>
        private int m_intKevinOpenForAttackCountdown;

        /// <summary>
        /// The chest halves slide between closed and open x positions: the left from 960 out to
        /// 910, the right from 1440 out to 1490, so each opens 50 pixels away from the middle.
        /// </summary>
        private static int FINALBOSS_CHEST_LEFT_OPEN_XPOS;
        private static int FINALBOSS_CHEST_LEFT_CLOSED_XPOS;
        private static int FINALBOSS_CHEST_RIGHT_OPEN_XPOS;
        private static int FINALBOSS_CHEST_RIGHT_CLOSED_XPOS;
        private static int FINALBOSS_CHEST_YPOS;

        /// <summary>
        /// Sets the tilemap layer sizes, spawn definitions and stopwatch timers; the static boss
        /// chest positions are assigned again on every construction.
        /// </summary>
        public EI2_MainGame(Game gameParentIn) : base(gameParentIn)
        {
            // The far background layer uses its own grid (55, 32, 24, 24), while the near
            // background, main and foreground layers share (50, 20, 48, 48).
            m_mapTilemaps[DraroNix.LWDefs.TILEMAP_LAYER_FAR_BG].Init(55, 32, 24, 24);
            m_mapTilemaps[DraroNix.LWDefs.TILEMAP_LAYER_FAR_BG].DefaultTilesheet = "ES7_MainTiles_01";

            m_mapTilemaps[DraroNix.LWDefs.TILEMAP_LAYER_NEAR_BG].Init(50, 20, 48, 48);
            m_mapTilemaps[DraroNix.LWDefs.TILEMAP_LAYER_NEAR_BG].DefaultTilesheet = "ES7_MainTiles_01";

            m_mapTilemaps[DraroNix.LWDefs.TILEMAP_LAYER_MAIN].Init(50, 20, 48, 48);
            m_mapTilemaps[DraroNix.LWDefs.TILEMAP_LAYER_MAIN].DefaultTilesheet = "ES7_MainTiles_01";

            m_mapTilemaps[DraroNix.LWDefs.TILEMAP_LAYER_FG].Init(50, 20, 48, 48);
            m_mapTilemaps[DraroNix.LWDefs.TILEMAP_LAYER_FG].DefaultTilesheet = "ES7_MainTiles_01";

            m_aHeroGameObjs = new LWGameObject[4];

            // Must follow the main layer's Init, because the camera bounds are read from that
            // tilemap's size.
            m_cam2dMain.SetCameraBoundsFromTilemap(GetTilemap_Main());

            // The rectangle reaches 1000 pixels above the top, so objects spawned above the screen
            // are not lost before they fall in.
            GlobalDestructionRectangle = new Rectangle(-100, -1000, 3200, 2500);

            // Both countdowns start invalid, so the end-of-game branches in Update do nothing
            // until a status change sets them.
            m_intVictoryTextCountdown = LWDefs.INVALID_DATA;
            m_intTimeUpTextCountdown = LWDefs.INVALID_DATA;

            m_spawndefPoofOfSmoke = new LWSpawnDef("EI2_Particle_Smoke_01");
            m_spawndefPoofOfSmoke.LifetimeMax = 60;
            m_spawndefPoofOfSmoke.LifetimeMin = 30;
            m_spawndefPoofOfSmoke.Likelihood = 100;
            m_spawndefPoofOfSmoke.MaxSpawn = 3;
            m_spawndefPoofOfSmoke.MinSpawn = 3;

            m_spawndefSnow = new LWSpawnDef("EI2_Particle_Snow_01");

            m_spawndefKevinsSpark = new LWSpawnDef("ES7_KevinsEyeblast");
            // Set far lower than the smoke definition's likelihood of 100.
            m_spawndefKevinsSpark.Likelihood = 0.02f;

            // The first stopwatch comes after 500 in-progress updates, the next 800 after the
            // first is gone.
            m_intStopwatchCountdown = 500;
            m_intTimeUntilNextStopwatch = 800;

            FINALBOSS_CHEST_LEFT_OPEN_XPOS = 910;
            FINALBOSS_CHEST_LEFT_CLOSED_XPOS = 960;
            FINALBOSS_CHEST_RIGHT_OPEN_XPOS = 1490;
            FINALBOSS_CHEST_RIGHT_CLOSED_XPOS = 1440;
            FINALBOSS_CHEST_YPOS = 480;
        }

        /// <summary>
        /// Builds the four hero objects after the base scene is initialised; LoadScene later swaps
        /// their templates and positions per level, so these settings are the shared defaults.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The displayed timer; Update shows "Timer: " plus this value, and the stopwatch
            // spawns early once it drops under 500.
            m_intGameTimer = 9000;

            m_gameobjEditorNub.SetTilemapParent(m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN]);

            // Each hero's player ownership equals its slot; it returns to its spawn point when
            // destroyed, collides with the main tilemap and can hit pickups.
            m_aHeroGameObjs[0] = new LWSidescrollerObject(this, "Hero1", LWObjectTemplateLibrary.FindTemplate("EI2_Elfington"));
            m_aHeroGameObjs[0].PlayerOwnership = 0;
            m_aHeroGameObjs[0].OnDestroyReturnToSpawnPos = true;
            m_aHeroGameObjs[0].SetBoundingBoxUsingOffsets(5, 5, 5, 5);
            m_aHeroGameObjs[0].SetPosition(600, 40);
            m_aHeroGameObjs[0].FrictionX = 0.3f;
            m_aHeroGameObjs[0].SetYAcceleration(0.2f);
            m_aHeroGameObjs[0].SetTilemapParent(GetTilemap_Main());
            m_aHeroGameObjs[0].SetHitCheckTilemapParent(true);
            // Hero 0 has its own camera-relative movement bounds; heroes 1 to 3 share (-100, 2000,
            // 0, 0).
            m_aHeroGameObjs[0].SetMovementBoundsFromCamera(-30, 2000, 50, -90);
            m_aHeroGameObjs[0].m_bWhenHitBoundsShouldRebound = true;
            m_aHeroGameObjs[0].ShouldHitCheckPickupLayer = true;
            AddObjectToGroup(m_aHeroGameObjs[0], LWDefs.GAMEOBJ_LAYER_PLAYER);
            m_aHeroGameObjs[0].SetWeaponByName("ES7_WeaponDef_BulblobbingGearifle");
            // In the marketing-video debug mode each hero gets a different weapon; for heroes 1 to
            // 3 the lead-player-controls-all debug mode does the same.
            if (DraroNix.LWEngine.DebugMode_TakingMarketingVideo) { m_aHeroGameObjs[0].SetWeaponByName("ES7_WeaponDef_Boomhonker"); }

            m_aHeroGameObjs[0].m_strObjRuleToApply = LWDefs.OBJRULE_ON_HIT_PLAYER;


            m_aHeroGameObjs[1] = new LWSidescrollerObject(this, "Hero2", LWObjectTemplateLibrary.FindTemplate("EI2_Cheesums"));
            m_aHeroGameObjs[1].PlayerOwnership = 1;
            m_aHeroGameObjs[1].OnDestroyReturnToSpawnPos = true;
            m_aHeroGameObjs[1].SetBoundingBoxUsingOffsets(5, 5, 5, 5);
            m_aHeroGameObjs[1].SetPosition(690, 40);
            m_aHeroGameObjs[1].FrictionX = 0.3f;
            m_aHeroGameObjs[1].SetYAcceleration(0.2f);
            m_aHeroGameObjs[1].m_bWhenHitBoundsShouldRebound = true;
            m_aHeroGameObjs[1].SetTilemapParent(GetTilemap_Main());
            m_aHeroGameObjs[1].SetHitCheckTilemapParent(true);
            m_aHeroGameObjs[1].SetMovementBoundsFromCamera(-100, 2000, 0, 0);
            m_aHeroGameObjs[1].m_bWhenHitBoundsShouldRebound = true;
            m_aHeroGameObjs[1].ShouldHitCheckPickupLayer = true;
            AddObjectToGroup(m_aHeroGameObjs[1], LWDefs.GAMEOBJ_LAYER_PLAYER);
            m_aHeroGameObjs[1].SetWeaponByName("ES7_WeaponDef_BulblobbingGearifle");
            if (DraroNix.LWEngine.DebugMode_TakingMarketingVideo || DraroNix.LWEngine.DebugMode_LeadPlayerControlsAllPlayers)
            { m_aHeroGameObjs[1].SetWeaponByName("ES7_WeaponDef_TheJuggler"); }

            m_aHeroGameObjs[1].m_strObjRuleToApply = LWDefs.OBJRULE_ON_HIT_PLAYER;


            m_aHeroGameObjs[2] = new LWSidescrollerObject(this, "Hero3", LWObjectTemplateLibrary.FindTemplate("EI2_SuzieSnowflake"));
            m_aHeroGameObjs[2].OnDestroyReturnToSpawnPos = true;
            m_aHeroGameObjs[2].PlayerOwnership = 2;
            m_aHeroGameObjs[2].SetBoundingBoxUsingOffsets(5, 5, 5, 5);
            m_aHeroGameObjs[2].SetPosition(400, 40);
            m_aHeroGameObjs[2].FrictionX = 0.3f;
            m_aHeroGameObjs[2].SetYAcceleration(0.2f);
            // This is overwritten with true a few lines below, so heroes 2 and 3 end up rebounding
            // like the first two.
            m_aHeroGameObjs[2].m_bWhenHitBoundsShouldRebound = false;
            m_aHeroGameObjs[2].SetTilemapParent(GetTilemap_Main());
            m_aHeroGameObjs[2].SetHitCheckTilemapParent(true);
            m_aHeroGameObjs[2].SetMovementBoundsFromCamera(-100, 2000, 0, 0);
            m_aHeroGameObjs[2].m_bWhenHitBoundsShouldRebound = true;
            m_aHeroGameObjs[2].ShouldHitCheckPickupLayer = true;
            AddObjectToGroup(m_aHeroGameObjs[2], LWDefs.GAMEOBJ_LAYER_PLAYER);
            m_aHeroGameObjs[2].SetWeaponByName("ES7_WeaponDef_BulblobbingGearifle");
            if (DraroNix.LWEngine.DebugMode_TakingMarketingVideo || DraroNix.LWEngine.DebugMode_LeadPlayerControlsAllPlayers)
            { m_aHeroGameObjs[2].SetWeaponByName("ES7_WeaponDef_Boomhonker"); }

            m_aHeroGameObjs[2].m_strObjRuleToApply = LWDefs.OBJRULE_ON_HIT_PLAYER;


            m_aHeroGameObjs[3] = new LWSidescrollerObject(this, "Hero4", LWObjectTemplateLibrary.FindTemplate("EI2_Clancy"));
            m_aHeroGameObjs[3].OnDestroyReturnToSpawnPos = true;
            m_aHeroGameObjs[3].PlayerOwnership = 3;
            m_aHeroGameObjs[3].SetBoundingBoxUsingOffsets(5, 5, 5, 5);
            m_aHeroGameObjs[3].SetPosition(300, 40);
            m_aHeroGameObjs[3].FrictionX = 0.3f;
            m_aHeroGameObjs[3].SetYAcceleration(0.2f);
            m_aHeroGameObjs[3].m_bWhenHitBoundsShouldRebound = false;
            m_aHeroGameObjs[3].SetTilemapParent(GetTilemap_Main());
            m_aHeroGameObjs[3].SetHitCheckTilemapParent(true);
            m_aHeroGameObjs[3].SetMovementBoundsFromCamera(-100, 2000, 0, 0);
            m_aHeroGameObjs[3].m_bWhenHitBoundsShouldRebound = true;
            m_aHeroGameObjs[3].ShouldHitCheckPickupLayer = true;
            AddObjectToGroup(m_aHeroGameObjs[3], LWDefs.GAMEOBJ_LAYER_PLAYER);
            m_aHeroGameObjs[3].SetWeaponByName("ES7_WeaponDef_BulblobbingGearifle");
            if (DraroNix.LWEngine.DebugMode_TakingMarketingVideo || DraroNix.LWEngine.DebugMode_LeadPlayerControlsAllPlayers)
            { m_aHeroGameObjs[3].SetWeaponByName("ES7_WeaponDef_Bubblegun"); }

            m_aHeroGameObjs[3].m_strObjRuleToApply = LWDefs.OBJRULE_ON_HIT_PLAYER;


            // Registers these inputs for double-click detection; double-tapping Down or DPadDown
            // triggers the buttstomp in the input handlers.
            LWInputHandler.AddKeyToCheckForDoubleClicks(Keys.Up);
            LWInputHandler.AddKeyToCheckForDoubleClicks(Keys.Down);
            LWInputHandler.AddKeyToCheckForDoubleClicks(Keys.Left);
            LWInputHandler.AddKeyToCheckForDoubleClicks(Keys.Right);
            LWInputHandler.AddButtonToCheckForDoubleClicks(Buttons.DPadDown);

            // Starts at 25 and climbs 0.05 per Update to its cap of 30, which takes 100 updates.
            m_fRandLikelihoodOfFallingObjs = 25;
            // Default drop interval until LoadScene recomputes it; a current value of 0 makes a
            // drop possible on the first eligible Update.
            intMaxTimeUntilNextObjectFalls = 70;
            intCurTimeUntilNextObjectFalls = 0;

            m_intTimeUntilNextBigToy = 1500;
        }

        /// <summary>
        /// The base class records the new status first. On DEFEAT this then shows the time-up
        /// banner, stops the music, clears enemies and pickups, and rains ten enemies down as the
        /// losing display.
        /// </summary>
        public override void SetGameplayStatus(LWDefs.GAMEPLAY_STATUS gameplayStatusIn)
        {
            base.SetGameplayStatus(gameplayStatusIn);

            if (m_gameplayStatus == LWDefs.GAMEPLAY_STATUS.DEFEAT)
            {
                // Update decrements this on each tick in DEFEAT and opens the post-game stats
                // window when it hits zero.
                m_intTimeUpTextCountdown = 400;

                LWUIObject timeUpText = LWUIManager.FindUIObjectInScreen("MainHUD", "TimeUpText");
                if (timeUpText != null)
                {
                    timeUpText.Unhide();

                    // The banner's layout position is captured first; then it is moved to y -100
                    // and given that position as its target, so it drops in from above to where it
                    // was placed.
                    int intTargetPosX = (int)timeUpText.GetXPos();
                    int intTargetPosY = (int)timeUpText.GetYPos();
                    timeUpText.SetYPos(-100);
                    timeUpText.SetTargetPosY(intTargetPosY);

                    timeUpText.SetTargetPosX(intTargetPosX);

                    // The cue and the music stop happen only when the banner was found.
                    LWSoundsystem.PlayEventCue("ES7_Cue_StageFailed");
                    LWSoundsystem.StopMusic();
                    m_strMusic = "";
                }


                // destroy every enemy
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_ENEMY].DestroyGeneratedObjects();

                // destroy all pickups
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PICKUP].DestroyGeneratedObjects();

                // have enemies fall on screen to show the failure
                for (int i = 0; i < 10; i++)
                {
                    LWBasicObject obj;
                    // One roll decides the type: when it comes up 1 a TerribleTop falls, otherwise
                    // a GinsuPolly.
                    if (LWRandomizer.GetRandomNumber(0, 3) == 1)
                    {
                        obj = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("EI2_TerribleTop"), true);
                    }
                    else
                    {
                        obj = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("EI2_GinsuPolly"), true);
                    }

                    if (obj != null)
                    {
                        // The destruction bounds cover the whole map plus 500 pixels above it, so
                        // objects spawned at the top edge are not removed before they fall in.
                        obj.SetDestructionBounds(0, -500, GetTilemap_Main().CalcTotalPixelWidth(), GetTilemap_Main().CalcTotalPixelHeight());
                        // X is drawn between 100 and 100 short of the map's right edge, which
                        // keeps each enemy inside the level.
                        obj.SetPosition(LWRandomizer.GetRandomNumber(GetTilemap_Main().CalcTotalPixelWidth() - 100, 100), 0);
                        obj.SetTilemapParent(GetTilemap_Main());
                        obj.SetYAcceleration(0.1f);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the base update first, then the game rules in a fixed order; the returns after
        /// Back, victory and defeat skip everything after them for that tick.
        /// </summary>
        public override void Update(GameTime gameTimeIn, ContentManager contentIn)
        {
            base.Update(gameTimeIn, contentIn);

            // display time
            LWUIObject timerText = LWUIManager.FindUIObjectInScreen("MainHUD", "Player1Hud");
            // When the timer is LWDefs.INVALID_DATA the HUD shows "0"; otherwise a timer of 9000,
            // for example, reads "Timer: 9000" at text offset (500, 0).
            if (timerText != null)
            {
                if (m_intGameTimer != LWDefs.INVALID_DATA)
                {
                    timerText.TextPosition = new Vector2(500, 0);
                    timerText.Text = "Timer: ";
                    timerText.Text += m_intGameTimer;
                }
                else
                {
                    timerText.Text = "0";
                }
            }

            // display gift count
            timerText = LWUIManager.FindUIObjectInScreen("MainHUD", "Player1Hud_GiftCount");
            // The numeric gift count shows only player 0's inventory, while the status bar below
            // shows the total over all players.
            LWPlayer player = LWGameplaySession.GetPlayer(0);
            if (timerText != null && player != null)
            {
                timerText.Text = "";
                timerText.Text += player.GetItemCountFromInventory("Gift");
            }

            if (m_intVictoryCondition_TotalGifts != LWDefs.INVALID_DATA)
            {
                LWUIStatusBar statusBar = (LWUIStatusBar)LWUIManager.FindUIObjectInScreen("MainHUD", "LevelHud_MainStatusBar");
                if (statusBar != null && player != null)
                {
                    // The bar's maximum is the gift requirement set in LoadScene, so it fills as
                    // the team nears the goal.
                    statusBar.Value = (int)LWGameplaySession.CalcTotalPlayerItemInInventoryCount("Gift");
                }
            }

            if (m_objKevinsHeart != null)
            {
                LWUIStatusBar statusBar = (LWUIStatusBar)LWUIManager.FindUIObjectInScreen("MainHUD", "LevelHud_BossHPBar");
                if (statusBar != null)
                {
                    // LoadScene set the bar's maximum to the heart's max HP, so this shows the
                    // heart's remaining health.
                    statusBar.Value = m_objKevinsHeart.CurrentHP;
                }
            }

            // Back returns to the main menu while paused
            if (m_bScenePaused == true && LWInputHandler.WasButtonPressed((PlayerIndex)LWGameplaySession.LeadPlayerIndex, Buttons.Back) == true)
            {
                // Resets player data and loads the main menu scene; returning here stops this tick
                // from running gameplay on the scene just replaced.
                ResetES7GameData();
                return;
            }


            //--------------------------------------
            // KEYBOARD CONTROL

            // check movement per every player
            for (int i = 0; i < LWGameplaySession.GetPlayerCount(); i++)
            {
                // Players with an INVALID input type are skipped. KEYBOARD goes to the keyboard
                // handler, and any other type is cast straight to a PlayerIndex, so those values
                // double as gamepad indices. Slot i of the hero array is the hero that player
                // controls.
                LWDefs.INPUT_TYPE inputType = LWGameplaySession.GetPlayerInputType(i);

                if (inputType != LWDefs.INPUT_TYPE.INVALID)
                {
                    switch (LWGameplaySession.GetPlayerInputType(i))
                    {
                        case LWDefs.INPUT_TYPE.KEYBOARD:
                            HandleKeyboardInput(m_aHeroGameObjs[i], gameTimeIn);
                            break;
                        default:
                            HandleControllerInput((PlayerIndex)inputType, m_aHeroGameObjs[i], gameTimeIn);
                            break;
                    }
                }
            }
        

            // A right-stick click by the lead player moves the camera's focus to its next target.
            if (LWInputHandler.WasButtonPressed((PlayerIndex)LWGameplaySession.LeadPlayerIndex, Buttons.RightStick) == true)
            {
                m_cam2dMain.CycleTargetUnit();
            }



            // The two V checks differ only in the last flag passed to WasKeyPressed, so each fires
            // for a different key combination.
            if (LWInputHandler.WasKeyPressed(Keys.V, true, true, false))
            {
                // debug: give lots of gifts and some gold
                LWGameplaySession.GetPlayer(0).AddToInventory("Gift", 9999999f);
                LWGameplaySession.GlobalDataPool.AddIntData("Gold", 50);
            }

            // Jumps straight to the post-game stats window, clearing the victory banner and the
            // music first.
            if (LWInputHandler.WasKeyPressed(Keys.V, true, true, true))
            {
                m_intVictoryTextCountdown = LWDefs.INVALID_DATA;
                LWUIManager.HideUIObjectInScreen("MainHUD", "VictoryText");
                m_strMusic = "";
                LWUIManager.SetActiveWindowByName("PostGameStatsWnd");
                ScenePaused = true;
            }

            // random enemy stuff
            if (m_fRandLikelihoodOfFallingObjs < 30)
            {
                // Values below 30 climb by 0.05 per Update, and anything above 30 is clamped to
                // 30.
                m_fRandLikelihoodOfFallingObjs += 0.05f;
            }
            else if (m_fRandLikelihoodOfFallingObjs > 30)
            {
                m_fRandLikelihoodOfFallingObjs = 30;
            }

            // A completed combo drops the value to 3 and resets the combo status, so this fires
            // once per combo; from 3 it takes 540 updates to climb back to 30.
            if (LWGameplaySession.ComboManager != null && LWGameplaySession.ComboManager.ComboStatus == LWDefs.COMBO_STATUS.COMPLETE)
            {
                m_fRandLikelihoodOfFallingObjs = 3;
                LWGameplaySession.ComboManager.ComboStatus = LWDefs.COMBO_STATUS.INVALID;
            }
            // decrement some "like every sec" timers
            intCurTimeUntilNextObjectFalls--;
            // This and the drop countdown above decrement on every Update, including paused ones,
            // so they can sit well below zero; each is reloaded only when its spawn happens.
            m_intTimeUntilNextBigToy--;

            // check if it's time for enemies or pickups to fall from the sky
            if (m_bScenePaused == false &&
                m_gameplayStatus == LWDefs.GAMEPLAY_STATUS.IN_PROGRESS &&
                intCurTimeUntilNextObjectFalls <= 0)
            {
                // The else-if chain below tries the rarest outcomes first, and each later roll
                // runs only when all earlier ones failed. The order is big blue toy, coin, enemy,
                // then red, blue and green toys, with purple as the fallback.
                LWBasicObject objToDrop = null;
                // Reloaded before the choice, so a tick is used up even when no object comes out
                // of it.
                intCurTimeUntilNextObjectFalls = intMaxTimeUntilNextObjectFalls;

                // Handle big blue toys first
                if (m_objKevinsHeart == null &&
                    m_intTimeUntilNextBigToy < 0 &&
                    LWRandomizer.GetRandomNumber(20, 1) == 1)
                {
                    // A big blue toy needs no active boss, a big-toy countdown below zero, and a
                    // GetRandomNumber(20, 1) roll equal to 1; it then restarts the 1500 countdown.
                    m_intTimeUntilNextBigToy = 1500;
                    objToDrop = ((LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_Toy_BigBlue_1"), true));
                }
                // drop coin
                else if (LWRandomizer.GetRandomNumber(13, 1) == 1)
                {
                    // Coins need a GetRandomNumber(13, 1) roll of 1, enemies a GetRandomNumber(50,
                    // 1) roll of 1, and the red, blue and green toys rolls against 6, 4 and 3.
                    objToDrop = ((LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_GoldfishCoin_1"), true));
                }
                // drop enemy
                else if (LWRandomizer.GetRandomNumber(50, 1) == 1)
                {
                    // The falling sound plays once the enemy branch is chosen, before the enemy
                    // type is picked.
                    LWSoundsystem.playSingleSound("Audio/ES7_SFX_EnemyFalls_1");
                    // Two independent rolls decide the type: the first picks an AcidAlien, a
                    // second picks a TerribleTop, and GinsuPolly is left when both miss.
                    if (LWRandomizer.GetRandomNumber(0, 3) == 1)
                    {
                        objToDrop = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("EI2_AcidAlien"), true);
                    }
                    else if (LWRandomizer.GetRandomNumber(0, 3) == 1)
                    {
                        objToDrop = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("EI2_TerribleTop"), true);
                    }
                    else
                    {
                        objToDrop = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("EI2_GinsuPolly"), true);
                    }
                }
                // drop toys
                else if (LWRandomizer.GetRandomNumber(6, 1) == 1)
                {
                    objToDrop = ((LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_Toy_Red_1"), true));
                }
                else if (LWRandomizer.GetRandomNumber(4, 1) == 1)
                {
                    objToDrop = ((LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_Toy_Blue_1"), true));
                }
                else if (LWRandomizer.GetRandomNumber(3, 1) == 1)
                {
                    objToDrop = ((LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_Toy_Green_1"), true));
                }
                else
                {
                    objToDrop = ((LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_Toy_Purple_1"), true));
                }

                // if it worked, set the properties
                if (objToDrop != null)
                {
                    // position the object somewhere around the camera
                    int intCamPosX = (int)m_cam2dMain.GetXPos();

                    // we always want toys and enemies to drop around the camera
                    objToDrop.SetDestructionBounds(0, -500, GetTilemap_Main().CalcTotalPixelWidth(), GetTilemap_Main().CalcTotalPixelHeight());
                    // X is drawn within 800 pixels either side of the camera, then clamped to
                    // 100..2300; with the camera at 200, for example, the range is -600..1000 and
                    // a draw of -300 becomes 100.
                    int intPosX = LWRandomizer.GetRandomNumber(intCamPosX - 800, intCamPosX + 800);

                    // clamp to stay in the level
                    if (intPosX > 2300)
                    {
                        intPosX = 2300;
                    }
                    else if (intPosX < 100)
                    {
                        intPosX = 100;
                    }

                    // set position
                    objToDrop.SetPosition(intPosX, -50);
                    objToDrop.SetTilemapParent(GetTilemap_Main());
                    // Placed at y -50, above the top edge, the object falls in under this
                    // acceleration; the destruction bounds set above reach 500 pixels up, so it is
                    // not removed first.
                    objToDrop.SetYAcceleration(0.1f);
                }
            }


            // check to see if the stopwatch time bonus should be dropped
            if (m_bScenePaused == false && m_gameplayStatus == LWDefs.GAMEPLAY_STATUS.IN_PROGRESS)
            {
                // The countdown keeps running while a stopwatch is in the level and in VS mode.
                m_intStopwatchCountdown--;

                // The stopwatch never spawns in VS mode or in the marketing-video debug mode.
                if (LWGameplaySession.IsVSMode == false && LWEngine.DebugMode_TakingMarketingVideo == false)
                {
                    // Spawns when the countdown has run out, or whenever less than 500 remains on
                    // the game timer, but only while no stopwatch exists.
                    if (m_intStopwatchCountdown <= 0 || m_intGameTimer < 500)
                    {
                        if (m_gameobjStopwatch == null)
                        {
                            m_gameobjStopwatch = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_TimeBonus_1"), true);
                            Vector2 v2position = GetTilemap_Main().CalcRandomPositionFromZoneIndex(1); // zone 1 is "above the top coins" zone

                            // A (0, 0) result is treated as no zone found; the stopwatch then goes
                            // to a random x between 100 and 100 short of the right edge, and a
                            // random y between 100 and 600.
                            if (v2position.X == 0 && v2position.Y == 0)
                            {
                                m_gameobjStopwatch.SetXPos(LWRandomizer.GetRandomNumber(GetTilemap_Main().CalcTotalPixelWidth() - 100, 100));
                                m_gameobjStopwatch.SetYPos(LWRandomizer.GetRandomNumber(600, 100));
                            }
                            else
                            {
                                m_gameobjStopwatch.SetXPos(v2position.X);
                                m_gameobjStopwatch.SetYPos(v2position.Y);
                            }
                        }
                    }
                }




                // destroy the stopwatch if it goes offscreen
                if (m_gameobjStopwatch != null && m_gameobjStopwatch.IsDestroyed() == true)
                {

                    // Clearing the reference lets a new stopwatch spawn; the countdown reloads
                    // with the current gap, and the gap grows by 200 for next time, e.g. 800 then
                    // 1000.
                    m_gameobjStopwatch = null;
                    m_intStopwatchCountdown = m_intTimeUntilNextStopwatch;
                    m_intTimeUntilNextStopwatch += 200;
                }


                // show / hide sundial
                if (m_uiobjSundialHUD == null)
                {
                    // Cached once found; a failed lookup is retried on the next Update.
                    m_uiobjSundialHUD = LWUIManager.FindUIObjectInScreen("MainHUD", "SundialHud");
                }

                // animate sundial onscreen or offscreen depending on whether stopwatch is on the level
                if (m_gameobjStopwatch != null && m_uiobjSundialHUD.GetYPos() != 720)
                {
                    // Each run places the dial at x 600, y 820 with its target at y 720, so it
                    // slides up into view at the acceleration set here.
                    m_uiobjSundialHUD.AccelerationTowardsTarget = 10;
                    m_uiobjSundialHUD.Unhide();
                    m_uiobjSundialHUD.SetXPos(600);
                    m_uiobjSundialHUD.SetYPos(820);
                    m_uiobjSundialHUD.SetTargetPosX(600);
                    m_uiobjSundialHUD.SetTargetPosY(720);

                    // now we want to point the dial at the bonus stopwatch before switching to the flashing "grab me!" animation
                    int intDiffX = (int)(m_cam2dMain.GetXPos() - m_gameobjStopwatch.GetXPos());

                    // A positive difference means the stopwatch lies left of the camera. Beyond
                    // 400 pixels either way the dial points toward it, so camera x 1000 and
                    // stopwatch x 500 give 500 and "Idle_Left".
                    if (intDiffX > 400)
                    {
                        m_uiobjSundialHUD.m_strDefaultIdle = "Idle_Left";
                        m_uiobjSundialHUD.SetCurrentAnimation(m_uiobjSundialHUD.m_strDefaultIdle);
                    }
                    else if (intDiffX < -400)
                    {
                        m_uiobjSundialHUD.m_strDefaultIdle = "Idle_Right";
                        m_uiobjSundialHUD.SetCurrentAnimation(m_uiobjSundialHUD.m_strDefaultIdle);
                    }
                    else
                    {
                        m_uiobjSundialHUD.m_strDefaultIdle = "Idle";
                        m_uiobjSundialHUD.SetCurrentAnimation(m_uiobjSundialHUD.m_strDefaultIdle);
                    }
                }
                else if (m_gameobjStopwatch == null &&
                         m_uiobjSundialHUD.IsHidden() == false &&
                         m_uiobjSundialHUD.HasTargetPosition() == false)
                {
                    // With no stopwatch and the dial still shown and at rest, it is sent back down
                    // to y 820.
                    m_uiobjSundialHUD.SetTargetPosX(600);
                    m_uiobjSundialHUD.SetTargetPosY(820);
                }
            }


            // check flying cat
            if (m_bScenePaused == false && m_gameplayStatus == LWDefs.GAMEPLAY_STATUS.IN_PROGRESS && LWGameplaySession.GetNumItemsInRoulettePowerupList() != 0)
            {
                // The cat only appears in an unpaused, in-progress scene while the roulette
                // powerup list has items.
                if (m_gameobjFlyingCat == null)
                {
                    if (m_bFlyingCatIsMovingToTheRight == true)
                    {

                        // A right-moving cat starts 50 pixels left of the map at y 300 with a
                        // target far past the right edge, so it keeps flying until it is removed.
                        m_gameobjFlyingCat = ((LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_FlyingCatRecon"), true));
                        m_gameobjFlyingCat.SetXPos(-50);
                        m_gameobjFlyingCat.SetYPos(300);
                        m_gameobjFlyingCat.SetTargetPosX(GetTilemap_Main().CalcTotalPixelWidth() + 99999);

                        // check to see if we should attach the crate
                        if (m_gameobjFlyingCatsCrate == null || m_gameobjFlyingCatsCrate.IsDestroyed() == true)
                        {
                            m_gameobjFlyingCatsCrate = ((LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_FlyingCatsCrate"), true));
                            m_gameobjFlyingCat.AddAttachedObject(m_gameobjFlyingCatsCrate);
                        }
                    }
                    else
                    {
                        // The left-moving cat mirrors that: it starts 50 pixels past the right
                        // edge, aims far off the left, and its new crate is flipped to match.
                        m_gameobjFlyingCat = ((LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_FlyingCatRecon"), true));
                        m_gameobjFlyingCat.SetXPos(GetTilemap_Main().CalcTotalPixelWidth() + 50);
                        m_gameobjFlyingCat.SetYPos(300);
                        m_gameobjFlyingCat.SetTargetPosX(-99999);

                        // check to see if we should attach the crate
                        if (m_gameobjFlyingCatsCrate == null || m_gameobjFlyingCatsCrate.IsDestroyed() == true)
                        {
                            m_gameobjFlyingCatsCrate = ((LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_FlyingCatsCrate"), true));
                            m_gameobjFlyingCat.AddAttachedObject(m_gameobjFlyingCatsCrate);
                            m_gameobjFlyingCatsCrate.FlipHorizontal = true;
                        }
                    }
                }

                // When the cat is gone, the direction flips for the next cat and both references
                // are cleared; the crate is destroyed with it, so a later cat gets a fresh crate.
                if (m_gameobjFlyingCat != null && m_gameobjFlyingCat.IsDestroyed() == true)
                {
                    // destroy the crate too
                    m_bFlyingCatIsMovingToTheRight = !m_bFlyingCatIsMovingToTheRight;
                    m_gameobjFlyingCat.SetIsDestroyed();
                    m_gameobjFlyingCat = null;

                    if (m_gameobjFlyingCatsCrate != null)
                    {
                        m_gameobjFlyingCatsCrate.SetIsDestroyed();
                        m_gameobjFlyingCatsCrate = null;
                    }
                }
            }

            // snow fall
            if (m_bSpawnSnow == true && m_bScenePaused == false && LWRandomizer.GetRandomNumber(100, 1) == 1)
            {
                // Flakes spawn on the foreground layer at x from -200 to 2000 and y from -200 to
                // -100, above the top edge; the roll against 100 keeps them sparse.
                int intPosX = LWRandomizer.GetRandomNumber(2000, -200);
                int intPosY = LWRandomizer.GetRandomNumber(-100, -200);
                AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, m_spawndefSnow, intPosX, intPosY);
            }


            // Boss logic runs only while unpaused; each part is null-checked, so outside the boss
            // scene this block does nothing.
            if (m_bScenePaused == false)
            {
                // final boss stuff
                if (m_intKevinOpenForAttackCountdown > 0)
                {
                    // When the attack window runs out, the chest closes, the heart stops taking
                    // bullets, a fresh remote appears in zone 2 and the scene goes dark again.
                    // Grabbing that remote calls SendMessage to reopen the chest, so the fight
                    // loops.
                    m_intKevinOpenForAttackCountdown--;

                    if (m_intKevinOpenForAttackCountdown <= 0)
                    {
                        // close chest
                        if (m_objKevinsChest_Left != null)
                        {
                            m_objKevinsChest_Left.SetTargetPosX(FINALBOSS_CHEST_LEFT_CLOSED_XPOS);
                            m_objKevinsChest_Left.SetTargetPosY(FINALBOSS_CHEST_YPOS);
                        }

                        if (m_objKevinsChest_Right != null)
                        {
                            m_objKevinsChest_Right.SetTargetPosX(FINALBOSS_CHEST_RIGHT_CLOSED_XPOS);
                            m_objKevinsChest_Right.SetTargetPosY(FINALBOSS_CHEST_YPOS);
                        }

                        if (m_objKevinsHeart != null)
                        {
                            m_objKevinsHeart.ShouldHitCheckBulletLayer = false;
                        }

                        m_objKevinsRemote = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_KevinsRemote"), true);
                        Vector2 v2Pos = m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].CalcRandomPositionFromZoneIndex(2);
                        m_objKevinsRemote.SetPosition(v2Pos.X, v2Pos.Y);
                        // The remote ignores the black tint override, so it stays visible while
                        // everything else is darkened.
                        m_objKevinsRemote.IgnoreGlobalTintOverride = true;
                        this.ObjectTintOverride = Color.Black;
                        LWSoundsystem.playSingleSound("Audio/ES7_SFX_Kevin_Voice_1");
                    }
                }

                // BOSS STUFF //
                if (m_objKevinsFist_Right != null && m_objKevinsFist_Right.HasTargetPosition() == false)
                {
                    // A fist picks a new random target only after reaching the old one, moving at
                    // most 3 pixels per Update on each axis. The right fist wanders x 1400..2300
                    // and the left x 100..800, both within y 100..860.
                    m_objKevinsFist_Right.AccelerationTowardsTarget = 0.1f;
                    m_objKevinsFist_Right.SetXVelocityMax(3);
                    m_objKevinsFist_Right.SetYVelocityMax(3);
                    m_objKevinsFist_Right.SetTargetPosX(LWRandomizer.GetRandomNumber(2300, 1400));
                    m_objKevinsFist_Right.SetTargetPosY(LWRandomizer.GetRandomNumber(860, 100));
                }

                if (m_objKevinsFist_Left != null && m_objKevinsFist_Left.HasTargetPosition() == false)
                {
                    m_objKevinsFist_Left.AccelerationTowardsTarget = 0.1f;
                    m_objKevinsFist_Left.SetXVelocityMax(3);
                    m_objKevinsFist_Left.SetYVelocityMax(3);
                    m_objKevinsFist_Left.SetTargetPosX(LWRandomizer.GetRandomNumber(800, 100));
                    m_objKevinsFist_Left.SetTargetPosY(LWRandomizer.GetRandomNumber(860, 100));
                }

                // Higher difficulty makes eye blasts more frequent: the roll range is 500 at
                // difficulty 0, 350 at 1 and 200 at 2.
                int intRandLikelihood = 500 - DraroNix.LWGameplaySession.GetDifficulty() * 150;
                if (m_objKevinsEyes != null &&
                    LWRandomizer.GetRandomNumber(intRandLikelihood, 1) == 1)
                {
                    LWBasicObject eyeball = CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_KevinsEyeblast"), true);
                    eyeball.SetPosition(m_objKevinsEyes.GetXPos(), m_objKevinsEyes.GetYPos());
                    // The blast is removed after 1500 updates if nothing destroys it sooner.
                    eyeball.SetDestructionTimer(1500);
                    
                    // find a random non-null player
                    LWBasicObject target = null;
                    // Starts at a random slot and walks forward, wrapping from 3 back to 0, until
                    // it finds a player who is ready to play; that player's hero becomes the
                    // target.
                    int intStartPlayer = LWRandomizer.GetRandomNumber(0, 3);
                    while (target == null)
                    {
                        if (LWGameplaySession.GetPlayer(intStartPlayer).IsReadyToPlay == true)
                        {
                            target = m_aHeroGameObjs[intStartPlayer];
                        }

                        intStartPlayer++;
                        if (intStartPlayer > 3)
                        {
                            intStartPlayer = 0;
                        }
                    }


                    // Velocity is the gap divided by 150, so without other forces the blast
                    // reaches the target's position at firing time after 150 updates; a target 300
                    // pixels right and 150 below gives (2, 1).
                    float xdiff = target.GetXPos() - eyeball.GetXPos();
                    float ydiff = target.GetYPos() - eyeball.GetYPos();

                    // Gaps within 2 pixels are forced to 1, so each axis keeps a small non-zero
                    // speed.
                    if (xdiff > -2 && xdiff < 2)
                    {
                        xdiff = 1;
                    }
                    if (ydiff > -2 && ydiff < 2)
                    {
                        ydiff = 1;
                    }

                    eyeball.SetXVelocity(xdiff / 150.0f);
                    eyeball.SetYVelocity(ydiff / 150.0f);
                }

            }



            // do buttstomp damage
            for (int i = 0; i < 4; i++)
            {
                // A hero in its "Buttstomp" animation knocks each other hero it overlaps upward at
                // -13, with a cap of 40, and sideways at 20 in a random direction; all four slots
                // are checked whether in play or not.
                if (m_aHeroGameObjs[i].GetCurrentAnimation() == "Buttstomp")
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (j != i &&
                            j <= m_aHeroGameObjs.Count())
                        {
                            if (m_aHeroGameObjs[i].Intersects(m_aHeroGameObjs[j]))
                            {
                                m_aHeroGameObjs[j].SetYVelocity(-13);
                                m_aHeroGameObjs[j].SetYVelocityMax(40);

                                if (LWRandomizer.GetRandomBool())
                                {
                                    m_aHeroGameObjs[j].SetXVelocity(-20);
                                }
                                else
                                {
                                    m_aHeroGameObjs[j].SetXVelocity(20);
                                }
                            }
                        }
                    }
                }
            }



            // check victory condition
            if (m_gameplayStatus == LWDefs.GAMEPLAY_STATUS.POSTGAME_VICTORY)
            {
                // win after a pause so that we can see all collected gifts
                m_intVictoryTextCountdown--;

                // Starting from 500, this goes below zero on the 501st update; the state then
                // moves to POSTGAME_STATS, so this branch stops running.
                if (m_intVictoryTextCountdown < 0)
                {
                    m_intVictoryTextCountdown = LWDefs.INVALID_DATA;
                    m_gameplayStatus = LWDefs.GAMEPLAY_STATUS.POSTGAME_STATS;

                    LWUIManager.HideUIObjectInScreen("MainHUD", "VictoryText");
                    LWUIManager.SetActiveWindowByName("PostGameStatsWnd");
                    ScenePaused = true;
                    return;
                }
            }
            else if (m_gameplayStatus == LWDefs.GAMEPLAY_STATUS.DEFEAT)
            {
                // Counts down from the 400 set in SetGameplayStatus; the exact-zero test fires
                // once, and later ticks go negative without firing again.
                m_intTimeUpTextCountdown--;

                if (m_intTimeUpTextCountdown == 0)
                {
                    LWUIManager.HideUIObjectInScreen("MainHUD", "TimeUpText");
                    LWUIManager.SetActiveWindowByName("PostGameStatsWnd");
                    ScenePaused = true;
                    return;
                }
            }
            else if (m_gameplayStatus == LWDefs.GAMEPLAY_STATUS.IN_PROGRESS)
            {
                // did we get all the gifts or destroy the heart boss?
                if ((m_intVictoryCondition_TotalGifts != LWDefs.INVALID_DATA &&
                     m_intVictoryCondition_TotalGifts <= LWGameplaySession.CalcTotalPlayerItemInInventoryCount("Gift")) ||
                    (m_objKevinsHeart != null && 
                     m_objKevinsHeart.IsDestroyed() == true))
                {
                    // Victory comes when the gifts summed across all players reach the
                    // requirement, or when the boss heart exists and has been destroyed.
                    m_gameplayStatus = LWDefs.GAMEPLAY_STATUS.POSTGAME_VICTORY;
                    m_intVictoryTextCountdown = 500;

                    // Like the time-up text, the banner drops in from y -100 to its layout
                    // position.
                    LWUIObject victoryText = LWUIManager.FindUIObjectInScreen("MainHUD", "VictoryText");
                    if (victoryText != null)
                    {
                        victoryText.Unhide();

                        int intTargetPosX = (int)victoryText.GetXPos();
                        int intTargetPosY = (int)victoryText.GetYPos();
                        victoryText.SetYPos(-100);
                        victoryText.SetTargetPosY(intTargetPosY);

                        victoryText.SetTargetPosX(intTargetPosX);
                    }

                    LWSoundsystem.PlayEventCue("ES7_Cue_TheWinnerIsYou");
                    LWSoundsystem.StopMusic();
                    m_strMusic = "";

                    // destroy every enemy
                    m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_ENEMY].DestroyGeneratedObjects();

                    // destroy all pickups needed
                    m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PICKUP].DestroyGeneratedObjects();

                    // have coins fall on screen to show victory
                    for (int i = 0; i < 20; i++)
                    {
                        // Twenty coins rain from y -10 across the map, with the same bounds and
                        // acceleration as other dropped objects.
                        LWBasicObject coinfall = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_GoldfishCoin_1"), true);
                        if (coinfall != null)
                        {
                            coinfall.SetDestructionBounds(0, -500, GetTilemap_Main().CalcTotalPixelWidth(), GetTilemap_Main().CalcTotalPixelHeight());
                            coinfall.SetPosition(LWRandomizer.GetRandomNumber(GetTilemap_Main().CalcTotalPixelWidth() - 100, 100), -10);
                            coinfall.SetTilemapParent(GetTilemap_Main());
                            coinfall.SetYAcceleration(0.1f);
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Gamepad controls for one hero. Double-tapped DPadDown, or X with down held, starts a
        /// buttstomp in the air; A jumps or double-jumps, X fires, and the left stick and DPad
        /// move.
        /// </summary>
        public void HandleControllerInput(PlayerIndex playerIndexIn, LWBasicObject objectIn, GameTime gameTimeIn)
        {
            // Values past PlayerIndex.Four do not name a gamepad, so they are ignored.
            if (playerIndexIn > PlayerIndex.Four)
            {
                return;
            }

            // buttstomp
            if (LWInputHandler.WasButtonDoubleClicked(playerIndexIn, Buttons.DPadDown, gameTimeIn) ||
                (LWInputHandler.WasButtonPressed(playerIndexIn, Buttons.X) &&
                 (LWInputHandler.IsButtonDown(playerIndexIn, Buttons.DPadDown) ||
                  LWInputHandler.IsButtonDown(playerIndexIn, Buttons.LeftThumbstickDown))))
            {
                // The buttstomp starts only from the three airborne animations, setting a downward
                // speed and cap of 45 and cancelling horizontal movement; the same X press also
                // reaches the fire check further down.
                if (objectIn.GetCurrentAnimation() == "Jumping" ||
                    objectIn.GetCurrentAnimation() == "Falling" ||
                    objectIn.GetCurrentAnimation() == "Doublejump")
                {
                    objectIn.SetYVelocity(45);
                    objectIn.SetYVelocityMax(45);
                    objectIn.SetXVelocity(0);
                    objectIn.SetCurrentAnimation("Buttstomp");
                }
            }

            // A is the jump button
            if (LWInputHandler.WasButtonPressed(playerIndexIn, Buttons.A) &&
                 objectIn.GetYVelocity() > -5)
            {
                // Jumping is refused while the hero is still rising faster than 5 pixels per
                // update; the Springroll main item raises the double-jump limit by one.
                int intMaxDoubleJumps = objectIn.m_intDoubleJumpsMax;

                if (objectIn.PlayerOwnership != LWDefs.INVALID_DATA)
                {
                    LWPlayer player = LWGameplaySession.GetPlayer(objectIn.PlayerOwnership);

                    if (player.MainItem == "ES7_Icon_Springroll")
                    {
                        intMaxDoubleJumps++;
                    }
                }

                // check double jump timer
                if (objectIn.m_intDoubleJumpsMax == LWDefs.INVALID_DATA ||
                    objectIn.m_intDoubleJumps <= intMaxDoubleJumps)
                {
                    // An airborne hero gets the template's "[DoubleJumpYVelocity]" and a grounded
                    // one "[JumpYVelocity]"; both fall back to -2 when the template lacks the
                    // value.
                    if (objectIn.GetCurrentAnimation() == "Jumping" ||
                        objectIn.GetCurrentAnimation() == "Falling" ||
                        objectIn.GetCurrentAnimation() == "Doublejump")
                    {
                        objectIn.SetYVelocity((float)objectIn.GetTemplateDataAsInt("[DoubleJumpYVelocity]", -2));
                        objectIn.SetCurrentAnimation("Doublejump");
                        LWSoundsystem.PlaySFX_Jump();
                    }
                    else
                    {
                        objectIn.SetYVelocity((float)objectIn.GetTemplateDataAsInt("[JumpYVelocity]", -2));
                        objectIn.SetCurrentAnimation("Jumping");
                        LWSoundsystem.PlaySFX_Jump();
                    }

                    // Only limited heroes count jumps. With a limit of 1 the test above passes at
                    // counts 0 and 1, with the Springroll also at 2, and a limit of
                    // LWDefs.INVALID_DATA never advances the counter.
                    if (objectIn.m_intDoubleJumpsMax != LWDefs.INVALID_DATA)
                    {
                        objectIn.m_intDoubleJumps++;
                    }
                }
            }

            // fireweapon
            if (LWInputHandler.WasButtonPressed(playerIndexIn, Buttons.X) &&
                objectIn.OnFireWeapon() == true)
            {
                // Smoke puffs 50 pixels above the hero, only when OnFireWeapon reports that a shot
                // happened.
                AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, m_spawndefPoofOfSmoke, (int)objectIn.GetXPos(), (int)objectIn.GetYPos() - 50);
            }

            // movement
            // Use a float value so that the stick has analog control.
            float fLeftStickX = GamePad.GetState(playerIndexIn).ThumbSticks.Left.X;
            // The stick value is added to the speed, so a partial tilt gives a partial push; the
            // DPad adds a fixed 0.5 per update on top.
            objectIn.AdjustXVelocity(fLeftStickX, false);

            if (LWInputHandler.IsButtonDown(playerIndexIn, Buttons.DPadLeft))
            {
                objectIn.AdjustXVelocity(-0.5f, false);
            }
            if (LWInputHandler.IsButtonDown(playerIndexIn, Buttons.DPadRight))
            {
                objectIn.AdjustXVelocity(0.5f, false);
            }
        }

        /// <summary>
        /// Keyboard controls for one hero, matching the gamepad handler. Down double-tapped, or
        /// Space with Down held, stomps; Up jumps, 1 and 2 switch weapons, Space fires and the
        /// arrow keys move.
        /// </summary>
        public void HandleKeyboardInput(LWBasicObject objectIn, GameTime gameTimeIn)
        {
            if (LWInputHandler.WasKeyDoubleClicked(Keys.Down, gameTimeIn) ||
                    (LWInputHandler.WasKeyPressed(Keys.Space) &&
                     LWInputHandler.IsKeyDown(Keys.Down)))
            {
                if (objectIn.GetCurrentAnimation() == "Jumping" ||
                    objectIn.GetCurrentAnimation() == "Falling" ||
                    objectIn.GetCurrentAnimation() == "Doublejump")
                {
                    // The keyboard stomp is slower than the gamepad one: 32 instead of 45.
                    objectIn.SetYVelocity(32);
                    objectIn.SetYVelocityMax(32);
                    objectIn.SetXVelocity(0);
                    objectIn.SetCurrentAnimation("Buttstomp");
                }
            }


            // Uses the same jump rules as the gamepad handler, including the Springroll bonus and
            // the double-jump counter.
            if (LWInputHandler.WasKeyPressed(Keys.Up) && objectIn.GetYVelocity() > -5)
            {
                int intMaxDoubleJumps = objectIn.m_intDoubleJumpsMax;

                if (objectIn.PlayerOwnership != LWDefs.INVALID_DATA)
                {
                    LWPlayer player = LWGameplaySession.GetPlayer(objectIn.PlayerOwnership);

                    if (player.MainItem == "ES7_Icon_Springroll")
                    {
                        intMaxDoubleJumps++;
                    }
                }

                // check double jump timer
                if (objectIn.m_intDoubleJumpsMax == LWDefs.INVALID_DATA ||
                    objectIn.m_intDoubleJumps <= intMaxDoubleJumps)
                {
                    if (objectIn.GetCurrentAnimation() == "Jumping" ||
                        objectIn.GetCurrentAnimation() == "Falling" ||
                        objectIn.GetCurrentAnimation() == "Doublejump")
                    {
                        objectIn.SetCurrentAnimation("Doublejump");
                        objectIn.SetYVelocity((float)objectIn.GetTemplateDataAsInt("[DoubleJumpYVelocity]", -2));
                        LWSoundsystem.PlaySFX_Jump();
                    }
                    else
                    {
                        objectIn.SetCurrentAnimation("Jumping");
                        objectIn.SetYVelocity((float)objectIn.GetTemplateDataAsInt("[JumpYVelocity]", -2));
                        LWSoundsystem.PlaySFX_Jump();
                    }

                    if (objectIn.m_intDoubleJumpsMax != LWDefs.INVALID_DATA)
                    {
                        objectIn.m_intDoubleJumps++;
                    }
                }
            }

            // Number keys swap between two weapons during play.
            if (LWInputHandler.WasKeyPressed(Keys.D1))
            {
                objectIn.SetWeaponByName("ES7_WeaponDef_BulblobbingGearifle");
            }
            else if (LWInputHandler.WasKeyPressed(Keys.D2))
            {
                objectIn.SetWeaponByName("ES7_WeaponDef_PeppamintFlavabeam");
            }
            if (LWInputHandler.WasKeyPressed(Keys.Space) &&
                objectIn.OnFireWeapon() == true)
            {
                AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, m_spawndefPoofOfSmoke, (int)objectIn.GetXPos(), (int)objectIn.GetYPos() - 50);
            }

            // Arrow keys add 0.5 per update in their direction while held, so keyboard movement
            // has no partial push.
            if (LWInputHandler.IsKeyDown(Keys.Left))
            {
                objectIn.AdjustXVelocity(-0.5f, false);
            }
            if (LWInputHandler.IsKeyDown(Keys.Right))
            {
                objectIn.AdjustXVelocity(0.5f, false);
            }
        }

        /// <summary>
        /// Reacts to the boss remote being grabbed; all other messages are handled only by the base
        /// class.
        /// </summary>
        public override void SendMessage(string strMsgIn)
        {
            base.SendMessage(strMsgIn);

            if (strMsgIn == "ES7_Kevins_Remote_Grabbed")
            {
                // Lifts the darkening, starts a 500-update window and lets bullets hit the heart;
                // Update closes everything again when the window ends.
                this.ObjectTintOverride = Color.Transparent;
                m_intKevinOpenForAttackCountdown = 500;
                m_objKevinsHeart.ShouldHitCheckBulletLayer = true;

                if (m_objKevinsChest_Left != null)
                {
                    // Auto-flip is turned off so the chest halves keep their facing while they
                    // slide. Each target y is its current y, so they move only sideways to the
                    // open positions.
                    m_objKevinsChest_Left.ShouldAutoFlipBasedOnSpeed = false;
                    m_objKevinsChest_Left.AccelerationTowardsTarget = 0.1f;
                    m_objKevinsChest_Left.SetTargetPosX(FINALBOSS_CHEST_LEFT_OPEN_XPOS);
                    m_objKevinsChest_Left.SetTargetPosY(m_objKevinsChest_Left.GetYPos());
                }

                if (m_objKevinsChest_Right != null)
                {
                    m_objKevinsChest_Right.ShouldAutoFlipBasedOnSpeed = false;
                    m_objKevinsChest_Right.AccelerationTowardsTarget = 0.1f;
                    m_objKevinsChest_Right.SetTargetPosX(FINALBOSS_CHEST_RIGHT_OPEN_XPOS);
                    m_objKevinsChest_Right.SetTargetPosY(m_objKevinsChest_Right.GetYPos());
                }

                LWSoundsystem.playSingleSound("Audio/ES7_SFX_Kevin_Voice_1");
            }
        }


        //---------------------------------------------------------
        // Load a scene and set up the heroes for it.
        //---------------------------------------------------------
        public override void LoadScene(string strFilenameIn)
        {
            // clear the tile attached to the hero so he doesn't fall
            for (int i = 0; i < 4; i++)
            {
                // The hero links are cleared before base.LoadScene runs, so no hero keeps a link
                // to a tile of the previous map.
                LWSidescrollerObject hero = (LWSidescrollerObject)m_aHeroGameObjs[i];
                if (hero != null)
                {
                    hero.TileATop = null;
                }
            }

            // After the base load, heroes whose players are ready take their chosen character,
            // start position and camera focus. The others are hidden and dropped from the player
            // group, and the count of heroes in play sets the drop pacing and the gift
            // requirement.
            base.LoadScene(strFilenameIn);
            // Camera targets are cleared after the load and re-added below only for heroes in
            // play.
            m_cam2dMain.ClearTargetGameObjects();

            // automatically resize and position the heroes
            LWBasicObject attachedObj;
            // Counts the heroes in play; used below for drop pacing and the gift requirement.
            int intCurHero = 0;

            // MAIN HERO
            if (LWGameplaySession.GetPlayer(0).IsReadyToPlay == true)
            {
                m_aHeroGameObjs[0].SetObjectTemplate(LWGameplaySession.GetPlayer(0).SelectedCharacterToPlayAs);
                // Uses the same start positions as Initialize, so every scene starts the heroes at
                // x 600, 690, 400 and 300, y 40.
                m_aHeroGameObjs[0].SetPosition(600, 40);
                m_aHeroGameObjs[0].Unhide();
                // Both timers are zeroed, so protection from the previous scene does not carry
                // over.
                m_aHeroGameObjs[0].InvincibilityTimer = 0;
                m_aHeroGameObjs[0].InvulnerabilityTimer = 0;
                // set 1p arrow
                if (LWGameplaySession.EnablePlayerArrows == true)
                {
                    // The arrow sits 1.3 hero heights above the hero, e.g. -78 for a 60-pixel
                    // hero, and ignores the tint override so it stays visible in the darkened boss
                    // scene.
                    attachedObj = AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, new LWSpawnDef("ES7_UI_P1HudArrow"), 0, (int)(-1.3 * m_aHeroGameObjs[0].CalcHeight()));
                    attachedObj.InternalName = "PlayerHUDArrow";
                    attachedObj.IgnoreGlobalTintOverride = true;
                    m_aHeroGameObjs[0].AddAttachedObject(attachedObj);
                }
                m_cam2dMain.AddTargetGameObj(m_aHeroGameObjs[0]);
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER].AddObject(m_aHeroGameObjs[0]);
                intCurHero++;
            }
            else
            {
                // Hidden heroes leave the player group, but Update still reads their slots in the
                // buttstomp checks.
                m_aHeroGameObjs[0].Hide();
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER].Remove(m_aHeroGameObjs[0]);
            }

            // EXTRA HERO 1
            if (LWGameplaySession.GetPlayer(1).IsReadyToPlay == true)
            {
                m_aHeroGameObjs[1].SetObjectTemplate(LWGameplaySession.GetPlayer(1).SelectedCharacterToPlayAs);
                m_aHeroGameObjs[1].SetPosition(690, 40);
                m_aHeroGameObjs[1].Unhide();
                m_aHeroGameObjs[1].InvincibilityTimer = 0;
                m_aHeroGameObjs[1].InvulnerabilityTimer = 0;
                if (LWGameplaySession.EnablePlayerArrows == true)
                {
                    attachedObj = AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, new LWSpawnDef("ES7_UI_P2HudArrow"), 0, (int)(-1.3 * m_aHeroGameObjs[1].CalcHeight()));
                    attachedObj.InternalName = "PlayerHUDArrow";
                    attachedObj.IgnoreGlobalTintOverride = true;
                    m_aHeroGameObjs[1].AddAttachedObject(attachedObj);
                }
                m_cam2dMain.AddTargetGameObj(m_aHeroGameObjs[1]);
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER].AddObject(m_aHeroGameObjs[1]);
                intCurHero++;
            }
            else
            {
                m_aHeroGameObjs[1].Hide();
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER].Remove(m_aHeroGameObjs[1]);
            }

            // EXTRA HERO 2
            if (LWGameplaySession.GetPlayer(2).IsReadyToPlay == true)
            {
                m_aHeroGameObjs[2].SetObjectTemplate(LWGameplaySession.GetPlayer(2).SelectedCharacterToPlayAs);
                m_aHeroGameObjs[2].SetPosition(400, 40);
                m_aHeroGameObjs[2].Unhide();
                m_aHeroGameObjs[2].InvincibilityTimer = 0;
                m_aHeroGameObjs[2].InvulnerabilityTimer = 0;
                if (LWGameplaySession.EnablePlayerArrows == true)
                {
                    attachedObj = AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, new LWSpawnDef("ES7_UI_P3HudArrow"), 0, (int)(-1.3 * m_aHeroGameObjs[2].CalcHeight()));
                    attachedObj.InternalName = "PlayerHUDArrow";
                    attachedObj.IgnoreGlobalTintOverride = true;
                    m_aHeroGameObjs[2].AddAttachedObject(attachedObj);
                }
                m_cam2dMain.AddTargetGameObj(m_aHeroGameObjs[2]);
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER].AddObject(m_aHeroGameObjs[2]);
                intCurHero++;
            }
            else
            {
                m_aHeroGameObjs[2].Hide();
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER].Remove(m_aHeroGameObjs[2]);
            }

            // EXTRA HERO 3
            if (LWGameplaySession.GetPlayer(3).IsReadyToPlay == true)
            {
                m_aHeroGameObjs[3].SetObjectTemplate(LWGameplaySession.GetPlayer(3).SelectedCharacterToPlayAs);
                m_aHeroGameObjs[3].SetPosition(300, 40);
                m_aHeroGameObjs[3].Unhide();
                m_aHeroGameObjs[3].InvincibilityTimer = 0;
                m_aHeroGameObjs[3].InvulnerabilityTimer = 0;
                // set 4p arrow
                if (LWGameplaySession.EnablePlayerArrows == true)
                {
                    attachedObj = AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_FG, new LWSpawnDef("ES7_UI_P4HudArrow"), 0, (int)(-1.3 * m_aHeroGameObjs[3].CalcHeight()));
                    attachedObj.InternalName = "PlayerHUDArrow";
                    attachedObj.IgnoreGlobalTintOverride = true;
                    m_aHeroGameObjs[3].AddAttachedObject(attachedObj);
                }
                m_cam2dMain.AddTargetGameObj(m_aHeroGameObjs[3]);
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER].AddObject(m_aHeroGameObjs[3]);
                intCurHero++;
            }
            else
            {
                m_aHeroGameObjs[3].Hide();
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER].Remove(m_aHeroGameObjs[3]);
            }

            // The drop interval shrinks with more heroes: 1 gives 70, 2 give 55, 3 give 40 and 4
            // give 25; with none ready it becomes 85.
            intMaxTimeUntilNextObjectFalls = 70 - ((intCurHero - 1) * 15);
            m_intTimeUntilNextBigToy = 1500;



            // set up the Kevin's Heart boss
            if (m_strVictoryCondition_KillEnemy == "ES7_KevinsHeart")
            {
                // The boss scene triples the interval, e.g. 75 for four heroes.
                intMaxTimeUntilNextObjectFalls *= 3;

                int intCenterX = GetTilemap_Main().CalcTilemapCenterX();
                int intCenterY = GetTilemap_Main().CalcTilemapCenterY();

                // Head and eyes are added to the near-background layer as particles; the other
                // parts are created with the flag set to true.
                m_objKevinsHead = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_KevinsHead"), false); 
                m_objKevinsHead.SetXPos(intCenterX);
                m_objKevinsHead.SetYPos(360);
                this.GetTilemap_NearBG().AddParticle(m_objKevinsHead);

                m_objKevinsEyes = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_KevinsEyes"), false);
                m_objKevinsEyes.SetXPos(intCenterX);
                m_objKevinsEyes.SetYPos(360);
                this.GetTilemap_NearBG().AddParticle(m_objKevinsEyes);

                // Placed two pixels above the map centre.
                m_objKevinsHeart = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_KevinsHeart"), true);
                m_objKevinsHeart.SetXPos(intCenterX);
                m_objKevinsHeart.SetYPos(intCenterY - 2);
                m_objKevinsHeart.WasHandPlaced = true;
                
                m_objKevinsChest_Left = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_KevinsChest"), true);
                m_objKevinsChest_Left.SetXPos(FINALBOSS_CHEST_LEFT_CLOSED_XPOS);
                m_objKevinsChest_Left.SetYPos(FINALBOSS_CHEST_YPOS);
                m_objKevinsChest_Left.WasHandPlaced = true;
                // The right half is the same template, mirrored.
                m_objKevinsChest_Right = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_KevinsChest"), true);
                m_objKevinsChest_Right.SetXPos(FINALBOSS_CHEST_RIGHT_CLOSED_XPOS);
                m_objKevinsChest_Right.SetYPos(FINALBOSS_CHEST_YPOS);
                m_objKevinsChest_Right.FlipHorizontal = true;
                m_objKevinsChest_Right.WasHandPlaced = true;

                m_objKevinsFist_Left = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_KevinsChronofist"), true);
                m_objKevinsFist_Left.SetXPos(825);
                m_objKevinsFist_Left.SetYPos(456);
                m_objKevinsFist_Left.WasHandPlaced = true;

                m_objKevinsFist_Right = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_KevinsChronofist"), true);
                m_objKevinsFist_Right.SetXPos(1676);
                m_objKevinsFist_Right.SetYPos(825);
                m_objKevinsFist_Right.WasHandPlaced = true;

                // The first remote starts in zone 2 and the scene is darkened, so the chest opens
                // only after a hero grabs the remote.
                m_objKevinsRemote = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("ES7_KevinsRemote"), true);
                Vector2 v2Pos = m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].CalcRandomPositionFromZoneIndex(2);
                m_objKevinsRemote.SetPosition(v2Pos.X, v2Pos.Y);
                m_objKevinsRemote.IgnoreGlobalTintOverride = true;
                this.ObjectTintOverride = Color.Black;
            }
            else // and tear down if not
            {
                // Each boss reference is destroyed and nulled when the scene has no boss, so
                // Update's null checks switch the boss logic off.
                if (m_objKevinsRibs != null) m_objKevinsRibs.SetIsDestroyed();
                m_objKevinsRibs = null;
                if (m_objKevinsHead != null) m_objKevinsHead.SetIsDestroyed();
                m_objKevinsHead = null;
                
                if (m_objKevinsEyes != null) m_objKevinsEyes.SetIsDestroyed();
                m_objKevinsEyes = null;
                
                if (m_objKevinsHeart != null) m_objKevinsHeart.SetIsDestroyed();
                m_objKevinsHeart = null;
                
                if (m_objKevinsChest_Left != null) m_objKevinsChest_Left.SetIsDestroyed();
                m_objKevinsChest_Left = null;
                
                if (m_objKevinsChest_Right != null) m_objKevinsChest_Right.SetIsDestroyed();
                m_objKevinsChest_Right = null;
                
                if (m_objKevinsFist_Left != null) m_objKevinsFist_Left.SetIsDestroyed();
                m_objKevinsFist_Left = null;
                
                if (m_objKevinsFist_Right != null) m_objKevinsFist_Right.SetIsDestroyed();
                m_objKevinsFist_Right = null;

                if (m_objKevinsRemote != null) m_objKevinsRemote.SetIsDestroyed();
                m_objKevinsRemote = null;
            }



            // increase the gift victory requirement if there are multiple heroes on screen
            if (m_intVictoryCondition_TotalGifts != LWDefs.INVALID_DATA)
            {
                // The gift requirement scales with the heroes in play: 100 gifts, for example,
                // becomes 140 with two, 180 with three and 220 with four, and the int cast drops
                // fractions.
                if (intCurHero == 2)
                {
                    m_intVictoryCondition_TotalGifts = (int)(m_intVictoryCondition_TotalGifts * 1.4f);
                }
                else if (intCurHero == 3)
                {
                    m_intVictoryCondition_TotalGifts = (int)(m_intVictoryCondition_TotalGifts * 1.8f);
                }
                else if (intCurHero == 4)
                {
                    m_intVictoryCondition_TotalGifts = (int)(m_intVictoryCondition_TotalGifts * 2.2f);
                }
            }


            // set up the hud
            LWUIStatusBar statusBar = (LWUIStatusBar)LWUIManager.FindUIObjectInScreen("MainHUD", "LevelHud_MainStatusBar");
            // Shown only when a gift requirement exists, with the scaled requirement as its
            // maximum.
            if (statusBar != null)
            {
                // we use our main statusbar to track how many more gifts we need to complete the level
                if (m_intVictoryCondition_TotalGifts != LWDefs.INVALID_DATA)
                {
                    statusBar.MaxValue = m_intVictoryCondition_TotalGifts;
                    statusBar.Unhide();
                }
                else
                {
                    statusBar.Hide();
                }
            }
            // and the Boss HP Bar for the Kevin's Heart boss
            statusBar = (LWUIStatusBar)LWUIManager.FindUIObjectInScreen("MainHUD", "LevelHud_BossHPBar");
            if (statusBar != null)
            {
                // Shown only in the boss scene, scaled to the heart's max HP.
                if (m_objKevinsHeart != null)
                {
                    statusBar.MaxValue = m_objKevinsHeart.MaxHP;
                    statusBar.Unhide();
                }
                else
                {
                    statusBar.Hide();
                }
            }


            // reset the stopwatch timers
            m_intStopwatchCountdown = 500;
            // The stopwatch timers return to their first values in each scene: the first stopwatch
            // after 500 updates, then a gap of 800.
            m_intTimeUntilNextStopwatch = 800;

            // disable the falling snow in certain scenes
            if (m_strSceneName == "ES7_Level1_3" ||
                m_strSceneName == "ES7_Level2_3" ||
                m_strSceneName == "ES7_Level3_3" ||
                m_strSceneName == "ES7_Level1_5" ||
                m_strSceneName == "ES7_Level2_5" ||
                m_strSceneName == "ES7_Level3_4" ||
                m_strSceneName == "ES7_Level3_5" ||
                m_objKevinsHeart != null ||
                DraroNix.LWEngine.DebugMode_TakingMarketingVideo == true)
            {
                // Snow is off in the listed scenes, in the boss scene and in the marketing-video
                // debug mode.
                m_bSpawnSnow = false;
            }
            else
            {
                m_bSpawnSnow = true;
            }
        }

        /// <summary>
        /// Clears each of the four players' readiness, gifts, stats and main item, resets hero
        /// weapons and the roulette list, sets two continues and loads the main menu; Update calls
        /// this on Back while paused.
        /// </summary>
        public void ResetES7GameData()
        {
            LWGameplaySession.GetPlayer(0).IsReadyToPlay = false;
            LWGameplaySession.GetPlayer(0).SetInventory("Gift", 0);
            LWGameplaySession.GetPlayer(0).SetInventory("TotalGifts", 0);
            LWGameplaySession.GetPlayer(0).SetInventory("EnemiesKilled", 0);
            LWGameplaySession.GetPlayer(0).SetInventory("SundialsGrabbed", 0);
            LWGameplaySession.GetPlayer(0).SetMainItem("");
            LWGameplaySession.GetPlayer(1).IsReadyToPlay = false;
            LWGameplaySession.GetPlayer(1).SetInventory("Gift", 0);
            LWGameplaySession.GetPlayer(1).SetInventory("TotalGifts", 0);
            LWGameplaySession.GetPlayer(1).SetInventory("EnemiesKilled", 0);
            LWGameplaySession.GetPlayer(1).SetInventory("SundialsGrabbed", 0);
            LWGameplaySession.GetPlayer(1).SetMainItem("");
            LWGameplaySession.GetPlayer(2).IsReadyToPlay = false;
            LWGameplaySession.GetPlayer(2).SetInventory("Gift", 0);
            LWGameplaySession.GetPlayer(2).SetInventory("TotalGifts", 0);
            LWGameplaySession.GetPlayer(2).SetInventory("EnemiesKilled", 0);
            LWGameplaySession.GetPlayer(2).SetInventory("SundialsGrabbed", 0);
            LWGameplaySession.GetPlayer(2).SetMainItem("");
            LWGameplaySession.GetPlayer(3).IsReadyToPlay = false;
            LWGameplaySession.GetPlayer(3).SetInventory("Gift", 0);
            LWGameplaySession.GetPlayer(3).SetInventory("TotalGifts", 0);
            LWGameplaySession.GetPlayer(3).SetInventory("EnemiesKilled", 0);
            LWGameplaySession.GetPlayer(3).SetInventory("SundialsGrabbed", 0);
            LWGameplaySession.GetPlayer(3).SetMainItem("");

            // Heroes keep their objects but lose any weapon picked up in play.
            for (int i = 0; i < 4; i++)
            {
                if (m_aHeroGameObjs[i] != null)
                {
                    m_aHeroGameObjs[i].SetWeaponByName("ES7_WeaponDef_BulblobbingGearifle");
                }
            }

            LWGameplaySession.ClearRoulettePowerupList();

            // reset the continues
            LWGameplaySession.RemainingContinues = 2;

            // The menu scene is loaded through LWUIManager.MainGameScene and put into
            // PREGAME_COUNTDOWN before the main menu window becomes active.
            LWUIManager.MainGameScene.LoadScene("ES7_MainMenu_BG");
            LWUIManager.MainGameScene.SetGameplayStatus(LWDefs.GAMEPLAY_STATUS.PREGAME_COUNTDOWN);
            LWUIManager.SetActiveWindowByName("MainMenuWnd");
        }
    }
}
