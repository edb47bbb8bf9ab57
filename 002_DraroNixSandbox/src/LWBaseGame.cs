/*
 * Hosts the game loop. The constructor registers sprite packs, object templates, playable
 * characters and four session players. Initialize sets up gamer services, the main scene and every
 * UI window, and LoadContent loads the overlay textures and the sound banks. Update first runs the
 * asynchronous storage-device selector and loads unlock data once a connected device is chosen;
 * until a device exists it does nothing else. After that it animates and polls the title screen,
 * updates the scene when the UI allows it, and passes input to the active window. Draw renders the
 * scene through the camera transform, then the UI and the screen overlays in a second,
 * untransformed batch.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

using DraroNix;

namespace DraroNixSandbox
{
    public class LWBaseGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Static so other code can reach the component without a reference to the game; it is null
        /// until Initialize assigns it.
        /// </summary>
        public static GamerServicesComponent GamerServices { get; private set; }

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        LWGameScene m_MainGame;

        Texture2D m_tex2dScreenburnEffect;
        Texture2D m_tex2dStaticEffect;
        Texture2D m_tex2dProgressiveScanEffect;
        Texture2D m_tex2dArrow;

        /// <summary>
        /// Handle from BeginShowSelector, polled each frame in Update; only read while
        /// m_bRequestingStorageDevice is true, so a stale handle is never ended twice.
        /// </summary>
        IAsyncResult result;
        bool m_bRequestingStorageDevice;

        StorageDevice m_storageDevice;

        /// <summary>
        /// Counted in Update calls. It starts at 0, so the first Update drops it to -1 and opens
        /// the selector at once; after a failed request it is set to 100, which at the fixed 60
        /// updates per second is about 1.7 seconds.
        /// </summary>
        int m_intCountdownTillTryShowingStorageGuideAgain;

        /// <summary>
        /// Drawn every frame in Draw inside the UI batch, ahead of the LWUIManager windows.
        /// </summary>
        LWBasicWindow testWnd;

        //Title Screen
        LWBasicWindow m_TitleScreen;
        LWUIObject m_TitleScreen_objPressStart;

        LWBasicWindow m_ChooseCharacterScreen;

        /// <summary>
        /// Registers data before Initialize runs, so sprite packs, templates and players already
        /// exist when the windows and the main scene are created there.
        /// </summary>
        public LWBaseGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1200;
            graphics.IsFullScreen = false;

            // Fixed 60 Hz step, so the frame-count timers in Update map directly to sixtieths of a
            // second.
            TargetElapsedTime = TimeSpan.FromSeconds(1.0f / 60.0f);

            LWEngine.Init(Content);

            m_MainGame = null;

            //Create our windows
            testWnd = new LWBasicWindow(this);

            m_TitleScreen = new LWBasicWindow(this);
            m_ChooseCharacterScreen = new LWBasicWindow(this);

            m_storageDevice = null;
            m_intCountdownTillTryShowingStorageGuideAgain = 0;

            //Initialize of sprite packs, 'from file'
            LWSpritePack tempSpritepack = null;

            // tempSpritepack is reused, so each pack has to be configured with AddTileHelper
            // before the variable is overwritten. All four packs use the same texture and the same
            // 2, 2 arguments; their AddTileHelper calls differ only in the third argument (1, 0,
            // 2, 3).
            tempSpritepack = LWSpritePackLibrary.CreateNewTileSpritePack("HeliGame_Tile_Road_01", "RalrotraHelicopterGame_Assets_01", 2, 2);
            tempSpritepack.AddTileHelper(32, 32, 1, 7);
            tempSpritepack = LWSpritePackLibrary.CreateNewTileSpritePack("HeliGame_Tile_Road_02", "RalrotraHelicopterGame_Assets_01", 2, 2);
            tempSpritepack.AddTileHelper(32, 32, 0, 7);
            tempSpritepack = LWSpritePackLibrary.CreateNewTileSpritePack("HeliGame_Tile_RoadToGrass_01", "RalrotraHelicopterGame_Assets_01", 2, 2);
            tempSpritepack.AddTileHelper(32, 32, 2, 7);
            tempSpritepack = LWSpritePackLibrary.CreateNewTileSpritePack("HeliGame_Tile_Grass_01", "RalrotraHelicopterGame_Assets_01", 2, 2);
            tempSpritepack.AddTileHelper(32, 32, 3, 7);

            //Other templates
            LWObjectTemplateLibrary.LoadTemplatesFromFile("Data/HCO_ObjTemplates.objdefs");
            LWAIRulesetLibrary.LoadFromFile("Data/HCO_CoreAIRulesets.aidefs");

            // These two templates are built in code rather than read from the file above. Each
            // takes a 16x16 area of LWEngine_CoreImages and an "[OnlyShowInEditor]" entry with an
            // empty value.
            LWObjectTemplate tempTemplate = LWObjectTemplateLibrary.CreateNewTemplate("LWEngine_Tile_GotoMap");
            tempTemplate.Texture = "LWEngine_CoreImages";
            tempTemplate.AddTextureRectangle(new Rectangle(0, 32, 16, 16));
            tempTemplate.TileType = "GOTO_MAP";
            tempTemplate.AddGeneralData("[OnlyShowInEditor]", "");

            tempTemplate = LWObjectTemplateLibrary.CreateNewTemplate("LWEngine_Tile_SpawnObjs");
            tempTemplate.Texture = "LWEngine_CoreImages";
            tempTemplate.AddTextureRectangle(new Rectangle(16, 48, 16, 16));
            tempTemplate.TileType = "SPAWN_OBJECTS";
            tempTemplate.AddGeneralData("[OnlyShowInEditor]", "");

            //Initialize our map, which will be running the main gameplay loop
            m_MainGame = new EI2_MainGame(this);

            //Initialize some global data
            LWUIManager.MainGameScene = m_MainGame;

            //Add available characters to play as
            LWPlayer.AddAvailableCharactersToPlayAs("EI2_Elfington");
            // Six characters are available from the start; LoadMainData adds two more when their
            // unlock files are found on the storage device.
            LWPlayer.AddAvailableCharactersToPlayAs("EI2_Panza");
            LWPlayer.AddAvailableCharactersToPlayAs("EI2_SuzieSnowflake");
            LWPlayer.AddAvailableCharactersToPlayAs("EI2_Clancy");
            LWPlayer.AddAvailableCharactersToPlayAs("EI2_Cheesums");
            LWPlayer.AddAvailableCharactersToPlayAs("EI2_Zoe");

            //Automatically add some players to the session
            LWPlayer tempPlayer = new LWPlayer(LWGameplaySession.NextPlayerID);
            // Exactly four players are created with consecutive IDs. The title-screen code in
            // Update calls GetPlayer with indices 0 to 3, so all four must be added here.
            tempPlayer.SelectedCharacterToPlayAs = "EI2_Elfington";
            LWGameplaySession.AddPlayer(tempPlayer);

            tempPlayer = new LWPlayer(LWGameplaySession.NextPlayerID);
            tempPlayer.SelectedCharacterToPlayAs = "EI2_SuzieSnowflake";
            LWGameplaySession.AddPlayer(tempPlayer);

            tempPlayer = new LWPlayer(LWGameplaySession.NextPlayerID);
            tempPlayer.SelectedCharacterToPlayAs = "EI2_Clancy";
            LWGameplaySession.AddPlayer(tempPlayer);

            tempPlayer = new LWPlayer(LWGameplaySession.NextPlayerID);
            tempPlayer.SelectedCharacterToPlayAs = "EI2_Cheesums";
            LWGameplaySession.AddPlayer(tempPlayer);
        }

        /// <summary>
        /// In XNA, base.Initialize calls LoadContent, so m_MainGame.LoadContent has already run by
        /// the time m_MainGame.Initialize is called below.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // The Guide checks and the StorageDevice selector in Update depend on this component,
            // so it is created before the first Update.
            GamerServices = new GamerServicesComponent(this);
            Components.Add(GamerServices);

            GamerServices.Initialize();

            // Load main scenes
            m_MainGame.Initialize();

            // The bumper is the only window added with true; every other window here is added with
            // false.
            ES7_CompanyBumper tempCompanyBumper = new ES7_CompanyBumper(this);
            LWUIManager.AddWindow(tempCompanyBumper, true);

            //Title Screen
            m_TitleScreen = new LWBasicWindow(this);
            // A new window replaces the one made in the constructor. WaitingForInitialPlayer stays
            // true until Update sees a Start, A or Enter press.
            m_TitleScreen.BGImage = "ES7_TitleScreen_BG";
            m_TitleScreen.LoadContent(LWFileManager.ContentManager);
            m_TitleScreen.ScreenName = "TitleScreen";
            m_TitleScreen.WaitingForInitialPlayer = true;

            LWUIManager.AddWindow(m_TitleScreen, false);

            // Update gives this object a random bounce while the title screen waits for a player.
            m_TitleScreen_objPressStart = m_TitleScreen.NewUIObject("TitleWnd_PressStart", 470, 420, "ES7_UI_ControllerIcon_Small");
            m_TitleScreen_objPressStart.Text = "Press Start!";
            m_TitleScreen_objPressStart.TextHasOutline = true;
            m_TitleScreen_objPressStart.TextPosition = new Vector2(46, 0);

            // The field now holds an ES7_ChooseYourCharacterWnd, which replaces the plain window
            // from the constructor.
            m_ChooseCharacterScreen = new ES7_ChooseYourCharacterWnd(this);
            m_ChooseCharacterScreen.ScreenName = "ChooseCharacterScreen";

            LWUIManager.AddWindow(m_ChooseCharacterScreen, false);

            //Create our windows
            ES7_MainHudWnd tempWnd = new ES7_MainHudWnd(this);
            LWUIManager.AddWindow(tempWnd, false);

            ES7_ItemShopWnd itemShopWnd = new ES7_ItemShopWnd(this);
            itemShopWnd.ScreenName = "ItemShop";
            LWUIManager.AddWindow(itemShopWnd, false);

            ES7_MainMenuWnd tempMainMenu = new ES7_MainMenuWnd(this);
            LWUIManager.AddWindow(tempMainMenu, false);

            ES7_TutorialWnd tutorialWnd = new ES7_TutorialWnd(this);
            LWUIManager.AddWindow(tutorialWnd, false);

            ES7_OptionsWnd optionsWnd = new ES7_OptionsWnd(this);
            LWUIManager.AddWindow(optionsWnd, false);

            ES7_PostGameStatsWnd tempWnd_Stats = new ES7_PostGameStatsWnd(this);
            LWUIManager.AddWindow(tempWnd_Stats, false);

            ES7_VictoryWnd victoryWnd = new ES7_VictoryWnd(this);
            LWUIManager.AddWindow(victoryWnd, false);

            ES7_TrialWnd trialWnd = new ES7_TrialWnd(this);
            LWUIManager.AddWindow(trialWnd, false);

            ES7_IntroWnd introWnd = new ES7_IntroWnd(this);
            LWUIManager.AddWindow(introWnd, false);
        }

        /// <summary>
        /// Called from base.Initialize, so spriteBatch exists before any Draw.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Load our scene content
            m_MainGame.LoadContent(Content);

            // These textures are drawn on top of everything at the end of Draw.
            m_tex2dScreenburnEffect = Content.Load<Texture2D>("Effect_Screenburn");
            m_tex2dStaticEffect = Content.Load<Texture2D>("Effect_Noise1");
            m_tex2dProgressiveScanEffect = Content.Load<Texture2D>("Effect_ProgressiveScan");
            m_tex2dArrow = Content.Load<Texture2D>("Arrow");

            // The paths are the standard XACT trio: global settings, wave bank and sound bank.
            LWSoundsystem.Init("Content/Audio/ES7_Audio.xgs", "Content/Audio/Wave Bank.xwb", "Content/Audio/Sound Bank.xsb");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Runs first so registered components, including gamer services, update even on frames
            // where the storage gate returns early.
            base.Update(gameTime);

            if (m_storageDevice == null)
            {
                m_intCountdownTillTryShowingStorageGuideAgain--;

                // A new selector opens only when the retry countdown has expired, no Guide is
                // visible and no request is pending, which keeps more than one selector from
                // opening at once.
                if (m_intCountdownTillTryShowingStorageGuideAgain < 0
                    && !Guide.IsVisible
                    && !m_bRequestingStorageDevice)
                {
                    try
                    {
                        m_bRequestingStorageDevice = true;
                        // No callback is given, so completion is found by polling
                        // result.IsCompleted on later frames.
                        result = StorageDevice.BeginShowSelector(null, null);
                    }
                    catch
                    {
                        // If the selector cannot open, the flag is cleared and the next try waits
                        // 100 frames.
                        m_bRequestingStorageDevice = false;
                        m_intCountdownTillTryShowingStorageGuideAgain = 100;
                    }
                }
            }

            if (m_bRequestingStorageDevice
                && result != null
                && result.IsCompleted)
            {
                try
                {
                    // The device is kept even when it is not connected, and that is enough to pass
                    // the gate below; unlock data loads only for a connected device. If null comes
                    // back, the countdown is already negative, so the selector reopens on the next
                    // frame where the Guide is hidden.
                    m_storageDevice = StorageDevice.EndShowSelector(result);

                    if (m_storageDevice != null
                        && m_storageDevice.IsConnected)
                    {
                        LWFileManager.StorageDevice = m_storageDevice;
                        LoadMainData();
                    }

                    m_bRequestingStorageDevice = false;
                }
                catch
                {
                    // Clears the request state; the countdown is not reset, so a retry can follow
                    // immediately.
                    m_storageDevice = null;
                    m_bRequestingStorageDevice = false;
                    result = null;
                }
            }

            //Not continue with the rest of the game logic until the device is ready
            if (m_storageDevice == null)
            {
                // Until a device is chosen, no scene, UI, input or gamepad-state update happens.
                return;
            }

            if (m_TitleScreen.WaitingForInitialPlayer)
            {
                // A new bounce starts only when the previous one has no target position left and
                // the random draw equals 5. Its strength comes from GetRandomNumber(-3, -2), cast
                // to float.
                if (m_TitleScreen_objPressStart.HasTargetPosition() == false
                    && LWRandomizer.GetRandomNumber(100, 1) == 5)
                {
                    m_TitleScreen_objPressStart.ApplyAnimationEffect_BounceBack(0, (float)LWRandomizer.GetRandomNumber(-3, -2));
                }
            }

            //We don't want to update our gameplay scene unless it's necessary.
            if (LWUIManager.ShouldMainGameBeDisplayed())
            {
                // When the UI hides the main scene, the scene does not update.
                m_MainGame.Update(gameTime, Content);
            }

            LWUIManager.Update(gameTime, Content);

            //perform some gameplay input on the active window, except the TitleScreen. The title screen must be seperate
            if (LWUIManager.GetActiveWindowName() == "TitleScreen")
            {
                if (m_TitleScreen.WaitingForInitialPlayer)
                {
                    if (m_storageDevice != null)
                    {
                        // Pads one to four are checked in order, then Enter. The first match wins:
                        // pad N sets player N-1's input and makes that player the lead. Enter maps
                        // to player 0.
                        if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.Start)
                            || LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.A))
                        {
                            LWGameplaySession.GetPlayer(0).InputType = LWDefs.INPUT_TYPE.CONTROLLER_1;
                            m_TitleScreen.WaitingForInitialPlayer = false;
                            LWGameplaySession.LeadPlayerIndex = 0;
                        }
                        else if (LWInputHandler.WasButtonPressed(PlayerIndex.Two, Buttons.Start)
                            || LWInputHandler.WasButtonPressed(PlayerIndex.Two, Buttons.A))
                        {
                            LWGameplaySession.GetPlayer(1).InputType = LWDefs.INPUT_TYPE.CONTROLLER_2;
                            m_TitleScreen.WaitingForInitialPlayer = false;
                            LWGameplaySession.LeadPlayerIndex = 1;
                        }
                        else if (LWInputHandler.WasButtonPressed(PlayerIndex.Three, Buttons.Start)
                            || LWInputHandler.WasButtonPressed(PlayerIndex.Three, Buttons.A))
                        {
                            LWGameplaySession.GetPlayer(2).InputType = LWDefs.INPUT_TYPE.CONTROLLER_3;
                            m_TitleScreen.WaitingForInitialPlayer = false;
                            LWGameplaySession.LeadPlayerIndex = 2;
                        }
                        else if (LWInputHandler.WasButtonPressed(PlayerIndex.Four, Buttons.Start)
                            || LWInputHandler.WasButtonPressed(PlayerIndex.Four, Buttons.A))
                        {
                            LWGameplaySession.GetPlayer(3).InputType = LWDefs.INPUT_TYPE.CONTROLLER_4;
                            m_TitleScreen.WaitingForInitialPlayer = false;
                            LWGameplaySession.LeadPlayerIndex = 3;
                        }
                        else if (LWInputHandler.WasKeyPressed(Keys.Enter))
                        {
                            LWGameplaySession.GetPlayer(0).InputType = LWDefs.INPUT_TYPE.KEYBOARD;
                            m_TitleScreen.WaitingForInitialPlayer = false;
                            LWGameplaySession.LeadPlayerIndex = 0;
                        }
                    }
                }
                else
                {
                    // This runs on the first update after a player has pressed start while the
                    // title screen is still active. It switches to the main menu, loads the menu
                    // background scene and sets the scene's status to PREGAME_COUNTDOWN.
                    LWUIManager.SetActiveWindowByName("MainMenuWnd");
                    m_MainGame.LoadScene("ES7_MainMenu_BG");
                    m_MainGame.SetGameplayStatus(LWDefs.GAMEPLAY_STATUS.PREGAME_COUNTDOWN);

                    if (LWEngine.DebugMode_LeadPlayerControlsAllPlayers)
                    {
                        // In this debug mode all four players copy the lead player's input type,
                        // so one controller drives everyone.
                        LWDefs.INPUT_TYPE leadPlayerInput = LWGameplaySession.GetLeadPlayerPlayerInputType();

                        LWGameplaySession.GetPlayer(0).InputType = leadPlayerInput;
                        LWGameplaySession.GetPlayer(1).InputType = leadPlayerInput;
                        LWGameplaySession.GetPlayer(2).InputType = leadPlayerInput;
                        LWGameplaySession.GetPlayer(3).InputType = leadPlayerInput;
                    }
                }
            }
            else
            {
                // Every other active window handles its own input.
                LWUIManager.GetActiveWindow().HandleInput(gameTime);
            }

            // Runs after every WasButtonPressed and WasKeyPressed check in this frame.
            LWInputHandler.UpdateGamePadStates(gameTime);
        }

        /// <summary>
        /// Called from Update once a connected device is chosen. An unlock depends only on whether
        /// its marker file exists; the file's contents are not read. If no container opens, nothing
        /// is unlocked.
        /// </summary>
        public void LoadMainData()
        {
            if (LWFileManager.StorageDevice != null)
            {
                StorageContainer storageContainer = LWFileManager.OpenStorageContainer("Elfsquad7");

                if (storageContainer != null)
                {
                    if (storageContainer.FileExists("RudolfatronUnlocked.txt"))
                    {
                        LWGameplaySession.GlobalDataPool.AddData("RudolfatronUnlocked", "true");
                        LWPlayer.AddAvailableCharactersToPlayAs("ES7_Rudolphatron");
                    }

                    if (storageContainer.FileExists("SantaUnlocked.txt"))
                    {
                        LWGameplaySession.GlobalDataPool.AddData("SantaUnlocked", "true");
                        LWPlayer.AddAvailableCharactersToPlayAs("EI2_Santa");
                    }

                    // The container is disposed once both files have been checked, so no container
                    // stays open after this method returns.
                    storageContainer.Dispose();
                }
            }
        }

        public GraphicsDevice GetGraphicsDevice()
        {
            return this.GraphicsDevice;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // When the scene is hidden or absent the screen is cleared to black; otherwise it is
            // cleared to the scene's own background colour.
            if (m_MainGame == null
                || LWUIManager.ShouldMainGameBeDisplayed() == false)
            {
                GraphicsDevice.Clear(Color.Black);
            }
            else
            {
                GraphicsDevice.Clear(m_MainGame.BGColor);
            }

            if (LWUIManager.ShouldMainGameBeDisplayed())
            {
                // Only the scene batch uses the camera transform, so the scene scrolls and zooms
                // while the UI below stays in screen coordinates.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, m_MainGame.GetMainCamera().CalcCameraTransform(GraphicsDevice));

                m_MainGame.Draw(gameTime, spriteBatch);

                spriteBatch.End();
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null);

            if (testWnd != null)
            {
                testWnd.Draw(gameTime, spriteBatch);
            }

            LWUIManager.Draw(gameTime, spriteBatch);

            //Draw mouse pointer, when the user is not using a controller
            if (GamePad.GetState(PlayerIndex.One).IsConnected == false)
            {
                spriteBatch.Draw(m_tex2dArrow, new Vector2(Mouse.GetState().X, Mouse.GetState().Y), null, Color.White, 0, Vector2.Zero, 3, SpriteEffects.None, 0);
            }

            // The overlays are drawn last, in the same batch as the UI, so they cover both the
            // scene and the windows. Their rectangles are fixed (1280x720 and 1280x1024) rather
            // than taken from the back buffer.
            spriteBatch.Draw(m_tex2dScreenburnEffect, new Rectangle(0, 0, 1280, 720), Color.White);

            if (LWEngine.DebugMode_TakingMarketingVideo == false)
            {
                // This overlay is left out while DebugMode_TakingMarketingVideo is on.
                spriteBatch.Draw(m_tex2dProgressiveScanEffect, new Rectangle(0, 0, 1280, 1024), Color.White);
            }

            spriteBatch.End();
            // Drawable components are drawn after the sprite batch has ended.
            base.Draw(gameTime);
        }

    }
}
