/*
 * Runs a helicopter side-scroller scene. The constructor sets up four tilemap layers and the
 * camera bounds. Initialize creates the player helicopter with friction and tilemap collision,
 * makes the camera follow it and spawns one randomly chosen person. Each frame, Update turns
 * keyboard, thumbstick and D-pad input into velocity nudges on the helicopter. While Space is held
 * it drops people under the helicopter, and whenever the helicopter moves it emits exhaust
 * particles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DraroNix;

namespace DraroNixSandbox
{
    class HCO_MainGame : LWGameScene
    {
        private LWGameObject m_gameobjHelicopter;

        public HCO_MainGame(Game gameParentIn) : base(gameParentIn)
        {
            // The far background layer gets its own smaller Init arguments. The near background,
            // main and foreground layers share identical arguments, and all four layers use the
            // same tilesheet.
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FAR_BG].Init(55, 30, 24, 24);
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FAR_BG].DefaultTilesheet = ("HCO_MainTiles_01");
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG].Init(1000, 50, 48, 48);
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG].DefaultTilesheet = ("HCO_MainTiles_01");
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].Init(1000, 50, 48, 48);
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].DefaultTilesheet = ("HCO_MainTiles_01");
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG].Init(1000, 50, 48, 48);
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG].DefaultTilesheet = ("HCO_MainTiles_01");

            m_gameobjHelicopter = null;

            // Camera bounds are read from the main tilemap, so its Init call above has to come
            // first.
            m_cam2dMain.SetCameraBoundsFromTilemap(this.GetTilemap_Main());

        }

        public override void Initialize()
        {
            base.Initialize();

            m_gameobjEditorNub.SetTilemapParent(m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN]);

            m_gameobjHelicopter = new LWSidescrollerObject(this, "HeliMain", LWObjectTemplateLibrary.FindTemplate("Heligame_Obj_Helicopter_Taxi1"));
            m_gameobjHelicopter.SetScale(3);
            m_gameobjHelicopter.SetBoundingBoxUsingOffsets(5, 5, 5, 5);
            m_gameobjHelicopter.SetPosition(24000, 640);
            m_gameobjHelicopter.FrictionY = 0.3f;
            m_gameobjHelicopter.FrictionX = 0.3f;
            m_gameobjHelicopter.m_bWhenHitBoundsShouldRebound = false;

            // The tilemap parent must be set before SetMovementBoundsFromTilemapParent, which
            // derives the movement bounds from it.
            m_gameobjHelicopter.SetTilemapParent(this.GetTilemap_Main());
            m_gameobjHelicopter.SetHitCheckTilemapParent(true);
            m_gameobjHelicopter.SetMovementBoundsFromTilemapParent();
            m_gameobjHelicopter.ShouldHitCheckPickupLayer = true;

            m_gameobjHelicopter.DirectionCalculator = new LWDirectionCalculator();
            m_gameobjHelicopter.DirectionCalculator.AutoRotationTimerGoal = 50;
            m_gameobjHelicopter.DirectionCalculator.DirectionCalcType = (int)LWDirectionCalculator.DIRECTION_CALC_TYPES.SIDESCROLLING_HELI;

            AddObjectToGroup(m_gameobjHelicopter, LWDefs.GAMEOBJ_LAYER_PLAYER);

            m_cam2dMain.SetTargetGameObj(m_gameobjHelicopter);

            LWGameObject gameobjNew;
            // The first roll picks the business template when it returns 1. Otherwise a second
            // roll picks Man_01, unless it returns 1, in which case it picks Man_02. Update
            // repeats the same selection for each person it drops.
            if (LWRandomizer.GetRandomNumber(30, 1) == 1)
            {
                gameobjNew = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("Heligame_Obj_Man_Buisiness_01"), true);
            }
            else if (LWRandomizer.GetRandomNumber(4, 1) != 1)
            {
                gameobjNew = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("Heligame_Obj_Man_01"), true);
            }
            else
            {
                gameobjNew = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("Heligame_Obj_Man_02"), true);
            }
            // If CreateObjectFromTemplate returns null, the cast keeps null and the setup below is
            // skipped.
            if (gameobjNew != null)
            {
                gameobjNew.SetPosition(100, 0);
                gameobjNew.SetScale(3);
                gameobjNew.SetTilemapParent(this.GetTilemap_Main());
                gameobjNew.SetHitCheckTilemapParent(true);
            }


        }

        public override void Update(GameTime gameTimeIn, ContentManager contentIn)
        {
            base.Update(gameTimeIn, contentIn);


            // Only the player one gamepad is checked, and the keyboard branch below runs only
            // while that pad is disconnected.
            GamePadState gamepadstateCurUpdate = GamePad.GetState(PlayerIndex.One);

            if (!gamepadstateCurUpdate.IsConnected)
            {
                KeyboardState keyboardstateCurUpdate_Left = Keyboard.GetState();
                if (keyboardstateCurUpdate_Left.IsKeyDown(Keys.Left) == true)
                {
                    // Each held arrow key adds 0.5 to the velocity on every Update call, so
                    // holding a key keeps accumulating speed.
                    m_gameobjHelicopter.AdjustXVelocity(-0.5f, false);
                }
                KeyboardState keyboardstateCurUpdate_Right = Keyboard.GetState();
                if (keyboardstateCurUpdate_Right.IsKeyDown(Keys.Right) == true)
                {
                    m_gameobjHelicopter.AdjustXVelocity(0.5f, false);
                }
                KeyboardState keyboardstateCurUpdate_Up = Keyboard.GetState();
                if (keyboardstateCurUpdate_Up.IsKeyDown(Keys.Up) == true)
                {
                    m_gameobjHelicopter.AdjustYVelocity(-0.5f, false);
                }
                KeyboardState keyboardstateCurUpdate_Down = Keyboard.GetState();
                if (keyboardstateCurUpdate_Down.IsKeyDown(Keys.Down) == true)
                {
                    m_gameobjHelicopter.AdjustYVelocity(0.5f, false);
                }


                // Dropping sits inside the disconnected-gamepad branch, so Space drops nothing
                // while a pad is plugged in. Dropping is also off while the scene is paused.
                if (!m_bScenePaused)
                {
                    
                    KeyboardState keyboardstateCurUpdate = Keyboard.GetState();
                    if (keyboardstateCurUpdate.IsKeyDown(Keys.Space))
                    {
                            // Space is checked as held, not newly pressed, so two people are
                            // created on every frame it stays down.
                            for (int iLoop = 0; iLoop < 2; iLoop++)
                            {
                                LWGameObject gameobjNew;
                                if (LWRandomizer.GetRandomNumber(30, 1) == 1)
                                {
                                    gameobjNew = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("Heligame_Obj_Man_Buisiness_01"), true);
                                }
                                else if (LWRandomizer.GetRandomNumber(4, 1) != 1)
                                {
                                    gameobjNew = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("Heligame_Obj_Man_01"), true);
                                }
                                else
                                {
                                    gameobjNew = (LWGameObject)CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("Heligame_Obj_Man_02"), true);
                                }
                                if (gameobjNew != null)
                                {
                                    // The destruction bounds span the main tilemap's full pixel
                                    // size, starting from 0,0.
                                    gameobjNew.SetDestructionBounds(0,0,this.GetTilemap_Main().CalcTotalPixelWidth(),
                                        this.GetTilemap_Main().CalcTotalPixelHeight());
                                    // People appear 50 units below the helicopter's position.
                                    gameobjNew.SetPosition(m_gameobjHelicopter.GetXPos(), m_gameobjHelicopter.GetYPos()+50);
                                    gameobjNew.SetScale(3);
                                
                                    gameobjNew.SetTilemapParent(this.GetTilemap_Main());
                                    gameobjNew.SetHitCheckTilemapParent(true);
                                    gameobjNew.ShouldHitCheckEnemyLayer = true;
                                    // Each person inherits a third of the helicopter's horizontal
                                    // velocity; for example, 6 gives 2. That drift fades more
                                    // slowly because the person's X friction is 0.1, below the
                                    // helicopter's 0.3.
                                    gameobjNew.AdjustXVelocity(m_gameobjHelicopter.GetXVelocity() / 3, false);
                                    gameobjNew.FrictionX = 0.1f;
                                }
                            }
                    }
                }
            }

            {
                // This block runs whether or not the pad is connected. A disconnected pad reports
                // zero thumbsticks and no pressed buttons, so keyboard and pad input simply add
                // together.
                GamePadState gamepadstateThumbsticks = GamePad.GetState(PlayerIndex.One);
                {
                    GamePadThumbSticks axisGameThumbsticks = gamepadstateThumbsticks.ThumbSticks;

                    float fAdjust = axisGameThumbsticks.Left.X;
                    m_gameobjHelicopter.AdjustXVelocity(fAdjust, false);

                    // Thumbstick Y is positive when pushed up while screen Y grows downward, so
                    // the value is negated. A full push adds 1 per frame, twice what a D-pad press
                    // adds.
                    fAdjust = GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y;
                    m_gameobjHelicopter.AdjustYVelocity(-1 * fAdjust, false);


                    // D-pad presses add the same 0.5 steps as the arrow keys, on top of any
                    // thumbstick value.
                    if (LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.DPadLeft))
                    {
                        m_gameobjHelicopter.AdjustXVelocity(-0.5f, false);
                    }
                    if (LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.DPadRight))
                    {
                        m_gameobjHelicopter.AdjustXVelocity(0.5f, false);
                    }

                    if (LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.DPadUp))
                    {
                        m_gameobjHelicopter.AdjustYVelocity(-0.5f, false);
                    }
                    if (LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.DPadDown))
                    {
                        m_gameobjHelicopter.AdjustYVelocity(0.5f, false);
                    }

                    // Exhaust spawns on any frame the helicopter has velocity in either axis,
                    // using a new LWSpawnDef each time. Particles go to the main layer, 20 units
                    // above the helicopter's position.
                    if (m_gameobjHelicopter.GetXVelocity() != 0 || m_gameobjHelicopter.GetYVelocity() != 0)
                    {
                        LWSpawnDef spawndef = new LWSpawnDef("HCO_ParticleDef_ExaustTrail1");
                        spawndef.LifetimeMax = 60;
                        spawndef.LifetimeMin = 30;
                        spawndef.Likelihood = 60;
                        spawndef.MaxSpawn = 2;
                        spawndef.MinSpawn = 1;
                        
                        AddParticleToFromTemplate(LWDefs.TILEMAP_LAYER_MAIN, spawndef,
                                (int)m_gameobjHelicopter.GetXPos(), (int)m_gameobjHelicopter.GetYPos()-20);

                        
                    }

                }



            }
        }


    }
}
