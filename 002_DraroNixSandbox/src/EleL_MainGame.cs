/*
 * Sets up and runs a small tile-based play scene with one player-controlled hero object. The
 * constructor sizes four tilemap layers and limits the camera to the main layer. Initialize runs
 * the base scene setup, builds the hero from a template, ties it to the main tilemap and centres
 * the camera. Each Update first lets the base scene advance and then steers the hero. Arrow keys
 * and Space-to-fire are read only while no gamepad is connected, and the left thumbstick and d-pad
 * are read every frame. Keys and d-pad move the hero along one axis at a time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using DraroNix;

namespace DraroNixSandbox
{
    class EleL_MainGame : LWGameScene
    {
        /// <summary>
        /// Hero object. It is null until Initialize runs, and Update dereferences it, so Initialize
        /// must come first.
        /// </summary>
        private LWGameObject m_gameobjHelicopter;

        //======================================================================
        public EleL_MainGame(Game gameParentIn) : base(gameParentIn)
        {

            // Far background is 55 x 30 tiles of 24 px, i.e. 1320 x 720 px; the other three layers
            // are 28 x 16 tiles of 48 px, i.e. 1344 x 768 px.
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FAR_BG].Init(55, 30, 24, 24);
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FAR_BG].DefaultTilesheet = "EleL_MainTiles_01a";

            m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG].Init(28, 16, 48, 48);
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG].DefaultTilesheet = "EleL_MainTiles_01a";

            m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].Init(28, 16, 48, 48);
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].DefaultTilesheet = "EleL_MainTiles_01a";

            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG].Init(28, 16, 48, 48);
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG].DefaultTilesheet = "EleL_MainTiles_01a";

            m_gameobjHelicopter = null;

            // Camera limits come from the main layer's size, so the layers must be initialized
            // before this call.
            this.m_cam2dMain.SetCameraBoundsFromTilemap(this.GetTilemap_Main());
        }

        //----------------------------------------------------------------------
        public void Initialize()
        {
            base.Initialize();
            m_gameobjEditorNub.SetTilemapParent(m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN]);


            m_gameobjHelicopter = new LWGameObject(this, "Heli", LWObjectTemplateLibrary.FindTemplate("EleL_Obj_Hero"));
            m_gameobjHelicopter.SetScale(3.0f);
            m_gameobjHelicopter.SetBoundingBoxUsingOffsets(5, 5, 5, 5);
            m_gameobjHelicopter.SetPosition(600.0f, 640.0f);
            m_gameobjHelicopter.SetTintColor(Color.Red);

            // Friction slows the hero on both axes, and keyboard control also zeroes its velocity
            // whenever no key is held.
            m_gameobjHelicopter.FrictionY = 0.3f;
            m_gameobjHelicopter.FrictionX = 0.3f;
            // Together with the bounds taken from the main tilemap below, this keeps the hero
            // inside the map without bouncing off its edges.
            m_gameobjHelicopter.m_bWhenHitBoundsShouldRebound = false;

            m_gameobjHelicopter.SetTilemapParent(this.GetTilemap_Main());
            m_gameobjHelicopter.SetHitCheckTilemapParent(true);
            m_gameobjHelicopter.SetMovementBoundsFromTilemapParent();
            m_gameobjHelicopter.ShouldHitCheckPickupLayer = true;
            m_gameobjHelicopter.CanTrigger_GotoMapTiles = true;


            AddObjectToGroup(m_gameobjHelicopter, LWDefs.GAMEOBJ_LAYER_PLAYER);



            // Starts the camera at the centre of the main map rather than on the hero's spawn
            // point.
            m_cam2dMain.SetPosition(GetTilemap_Main().CalcTilemapCenterX(), GetTilemap_Main().CalcTilemapCenterY());



        }

        //----------------------------------------------------------------------
        public void Update(GameTime gameTimeIn, ContentManager contentIn)
        {
            base.Update(gameTimeIn, contentIn);

            // Player Controlled Helicopter

            // keyboard
            GamePadState stateGP = GamePad.GetState(PlayerIndex.One);
            // Keyboard movement and firing are read only while pad one is disconnected; the
            // gamepad block further down runs in either case.
            if (!stateGP.IsConnected)
            {

                // Simple box control.
                bool anyInputPressedYet = false;

                // Horizontal keys act only while Y velocity is zero and vertical keys only while X
                // velocity is zero; once Left has moved the hero, Up and Down are ignored until X
                // velocity is back to zero.
                if (m_gameobjHelicopter.GetYVelocity() == 0.0f)
                {
                    KeyboardState curKeyState = Keyboard.GetState();
                    if (curKeyState.IsKeyDown(Keys.Left))
                    {
                        m_gameobjHelicopter.AdjustXVelocity(-5.5f, false);
                        anyInputPressedYet = true;
                    }
                    curKeyState = Keyboard.GetState();
                    if (curKeyState.IsKeyDown(Keys.Right))
                    {
                        m_gameobjHelicopter.AdjustXVelocity(5.5f, false);
                        anyInputPressedYet = true;
                    }
                }

                if (m_gameobjHelicopter.GetXVelocity() == 0.0f)
                {
                    KeyboardState curKeyState = Keyboard.GetState();
                    if (curKeyState.IsKeyDown(Keys.Up))
                    {
                        m_gameobjHelicopter.AdjustYVelocity(-5.5f, false);
                        anyInputPressedYet = true;
                    }
                    curKeyState = Keyboard.GetState();
                    if (curKeyState.IsKeyDown(Keys.Down))
                    {
                        m_gameobjHelicopter.AdjustYVelocity(5.5f, false);
                        anyInputPressedYet = true;
                    }
                }

                // reset velocity if not moving.
                if (!anyInputPressedYet)
                {
                    // With no key held both velocities are cleared, so the hero stops at once and
                    // the other axis is free again for the next key.
                    m_gameobjHelicopter.SetXVelocity(0.0f);
                    m_gameobjHelicopter.SetYVelocity(0.0f);
                }

                // Fire Projectiles!
                if (Keyboard.GetState().IsKeyDown(Keys.Space))
                {
                    // Two bullets are spawned on every frame Space is held. They get identical
                    // settings, so they start at the same spot and travel together.
                    for (int i = 0; i < 2; i++)
                    {
                        LWGameObject bulletLocal = (LWGameObject)this.CreateObjectFromTemplate(LWObjectTemplateLibrary.FindTemplate("EleL_Bullet_TempMagic"), true);
                        // if bullet has null type, not in datafile
                        if (bulletLocal != null)
                        {
                            // use the map you're currently active on.
                            bulletLocal.SetDestructionBounds(0, 0, GetTilemap_Main().CalcTotalPixelWidth(), GetTilemap_Main().CalcTotalPixelHeight());
                            // Bullets start at the hero's position and are destroyed outside the
                            // whole main map, which is 0..1344 by 0..768 px with the sizes set in
                            // the constructor.
                            bulletLocal.SetPosition(m_gameobjHelicopter.GetXPos(), m_gameobjHelicopter.GetYPos());
                            bulletLocal.SetScale(3.0f);
                            bulletLocal.SetTilemapParent(GetTilemap_Main());
                            bulletLocal.SetHitCheckTilemapParent(true);
                            bulletLocal.ShouldHitCheckEnemyLayer = true;

                            // send it in hero direction.
                            bulletLocal.SetXVelocity(0);
                            bulletLocal.SetYVelocity(0);
                            // Speed 10 along the hero's facing, with a spawn offset of 20
                            // sideways, 30 down or 50 up. A facing other than these four leaves
                            // the bullet at rest on the hero.
                            if (m_gameobjHelicopter.Direction == (int)LWDefs.DIRECTIONS.EAST) // right
                            {
                                bulletLocal.SetXVelocity(10);
                                bulletLocal.AdjustXPos(20);
                            }
                            else if (m_gameobjHelicopter.Direction == (int)LWDefs.DIRECTIONS.WEST) // left
                            {
                                bulletLocal.SetXVelocity(-10);
                                bulletLocal.AdjustXPos(-20);
                            }
                            else if (m_gameobjHelicopter.Direction == (int)LWDefs.DIRECTIONS.SOUTH) // down
                            {
                                bulletLocal.SetYVelocity(10);
                                bulletLocal.AdjustYPos(30);
                            }
                            else if (m_gameobjHelicopter.Direction == (int)LWDefs.DIRECTIONS.NORTH) // up
                            {
                                bulletLocal.SetYVelocity(-10);
                                bulletLocal.AdjustYPos(-50);
                            }
                        }
                    }

                }

            }

            {   // scoping gp var

                // controller input check for box movement
                var gamepadState = GamePad.GetState(PlayerIndex.One);

                // Apply thumbstick layout to a velocity for box movement.
                Single fAdjust = gamepadState.ThumbSticks.Left.X;
                // Stick values lie between -1 and 1 and are added every frame on top of any
                // keyboard change. A disconnected pad reports zero, so this adds nothing then.
                m_gameobjHelicopter.AdjustXVelocity(fAdjust, false);
                fAdjust = GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y;
                // Negated because the stick reports up as positive Y while screen Y grows
                // downward.
                m_gameobjHelicopter.AdjustYVelocity((-1.0f) * fAdjust, false);

                // d-pad movement
                if (m_gameobjHelicopter.GetYVelocity() == 0.0f)
                {
                    // D-pad steps of 0.5 follow the same one-axis-at-a-time rule as the arrow
                    // keys.
                    if (LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.DPadLeft))
                        m_gameobjHelicopter.AdjustXVelocity(-0.5f, false);
                    if (LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.DPadRight))
                        m_gameobjHelicopter.AdjustXVelocity(0.5f, false);
                }
                if (m_gameobjHelicopter.GetXVelocity() == 0.0f)
                {
                    if (LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.DPadUp))
                        m_gameobjHelicopter.AdjustYVelocity(-0.5f, false);
                    if (LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.DPadDown))
                        m_gameobjHelicopter.AdjustYVelocity(0.5f, false);
                }
            }


        }
    }
}
