/*
 * Turns a game scene into a gamepad-driven tile editor: player one's right stick moves an editor
 * cursor, the shoulders cycle tile sprite packs, the triggers inspect or clear the tile under it,
 * and stick clicks spawn test characters that the camera then follows. Update reads all input
 * first, then advances the main tilemap and the cursor on a roughly 10 ms throttle, refreshes
 * gamepad states, and calls the base Update last. Start toggles pause and writes the main tilemap
 * to "Backup.tilemap" in the "StorageDemo" container, and LoadAutobackup reads that same file
 * back. This class loads, draws, edits and saves only the main layer; the other layers are only
 * initialised.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System;
using System.IO;
using System.Collections.Generic;
using DraroNix;

namespace DraroNixSandbox
{
    /// <summary>
    /// Class for the game that uses the DraroNix.
    /// </summary>
    class WerewolfPimp_MainGame : LWGameScene
    {
        private Random m_Random;
        /// <summary>
        /// Milliseconds gathered since the last throttled update; reset to 0 each time it passes
        /// 10.
        /// </summary>
        private int m_intPrevMilliseconds = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="gameParentIn">the parent Game object of this Game Scene</param>
        public WerewolfPimp_MainGame(Game gameParentIn) : base(gameParentIn)
        {
            m_Random = new Random();

            // Init tilemaps
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FAR_BG].Init(40, 25, 32, 32);
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG].Init(40, 25, 32, 32);
            // The main layer gets different dimensions (25, 400, 48, 48) from the other layers
            // (40, 25, 32, 32), and it is the only layer the editor changes.
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].Init(25, 400, 48, 48);
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG].Init(40, 25, 32, 32);
        }

        /// <summary>
        /// Initializes the game scene with default values.
        /// </summary>
        public override void Initialize()
        {
        }

        /// <summary>
        /// Loads the content for objects in the scene.
        /// </summary>
        /// <param name="contentIn"></param>
        public override void LoadContent(ContentManager contentIn)
        {
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].LoadContent(contentIn);

            m_gameobjEditorNub.LoadContent(contentIn);
        }

        /// <summary>
        /// Updates all game content every frame.
        /// </summary>
        /// <param name="gameTimeIn">Snapshot of timing values passed in from the Game's Update function</param>
        /// <param name="contentIn">ContentManager to load info for any resources in the content pipeline that we haven't previously loaded</param>
        public void Update(GameTime gameTimeIn, ContentManager contentIn)
        {
            // Get player's input
            GamePadState testState = GamePad.GetState(PlayerIndex.One);

            GamePadThumbSticks thumbsticks = testState.ThumbSticks;

            // Stick X runs from -1 to 1 and is scaled by 5 and truncated, so 0.5 gives 2, 0.99
            // gives 4, and only full deflection gives 5.
            int intVel = (int)(thumbsticks.Right.X * 5);
            m_gameobjEditorNub.SetXVelocity(intVel);

            intVel = (int)(GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.Y * 5);
            // Stick up reads as positive Y, so it is negated to move the cursor up the screen.
            m_gameobjEditorNub.SetYVelocity(-intVel);

            // Select Previous
            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.LeftShoulder))
            {
                m_intEditorObjIndex = m_intEditorObjIndex - 1;

                // Wraps backwards: stepping below index 0 jumps to the last tile sprite pack.
                if (m_intEditorObjIndex < 0)
                {
                    m_intEditorObjIndex = LWSpritePackLibrary.GetTileSpritePackCount() - 1;
                }

                m_gameobjEditorNub.SetSpritePack(LWSpritePackLibrary.FindTileSpritePackByIndex(m_intEditorObjIndex));
                // Content is reloaded after the pack changes so the cursor draws with the new
                // pack's art.
                m_gameobjEditorNub.LoadContent(contentIn);
            }

            // Select Next
            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.RightShoulder))
            {
                m_intEditorObjIndex = m_intEditorObjIndex + 1;

                // Wraps forwards: stepping past the last pack returns to index 0.
                if (m_intEditorObjIndex >= LWSpritePackLibrary.GetTileSpritePackCount())
                {
                    m_intEditorObjIndex = 0;
                }

                m_gameobjEditorNub.SetSpritePack(LWSpritePackLibrary.FindTileSpritePackByIndex(m_intEditorObjIndex));
                m_gameobjEditorNub.LoadContent(contentIn);
            }

            // Flip
            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.Y))
            {
                m_gameobjEditorNub.ToggleFlipHorizontal();
            }

            // Check the tile under the editor
            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.RightTrigger))
            {
                // Pixel position divided by tile size and truncated gives the tile column: x = 100
                // with 48-pixel tiles gives column 2, and x = -10 also truncates to column 0.
                int intTileIndexX = (int)(m_gameobjEditorNub.GetXPos() / m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].TilePixelWidth);
                int intTileIndexY = (int)(m_gameobjEditorNub.GetYPos() / m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].TilePixelHeight);

                m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].IsTileInBounds(intTileIndexX, intTileIndexY);
            }

            // Delete tile
            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.LeftTrigger))
            {
                int intTileIndexX = (int)(m_gameobjEditorNub.GetXPos() / m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].TilePixelWidth);
                int intTileIndexY = (int)(m_gameobjEditorNub.GetYPos() / m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].TilePixelHeight);

                // ClearTile is only reached with indices the tilemap accepts, so moving the cursor
                // off the map makes this a no-op.
                if (m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].IsTileInBounds(intTileIndexX, intTileIndexY))
                {
                    m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].ClearTile(intTileIndexX, intTileIndexY);
                }
            }

            // Pause world
            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.Start))
            {
                // Each Start press both flips pause and writes the backup, so unpausing saves too.
                m_bScenePaused = !m_bScenePaused;

                // Save tilemap
                this.SaveTilemap();
            }

            // Toggle tile grid
            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.Back) && !m_bScenePaused)
            {
                // Grid toggling is ignored while paused.
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].ToggleGridDisplay();
            }

            // Clear tilemap
            if (LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.RightShoulder) &&
                LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.LeftShoulder))
            {
                // Uses held state, not a fresh press, so the map is cleared every frame both
                // shoulders are held; pressing them together also fires the previous and next
                // selections above on that first frame.
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].Clear();
            }

            // Create sidescroller character
            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.RightStick))
            {
                LWGameObject gameobjMan = new LWSidescrollerObject(this, "SidescrollerMan",null);

                if (gameobjMan != null)
                {
                    AddObjectToGroup(gameobjMan, "Players");

                    gameobjMan.SetSpritePack(LWSpritePackLibrary.FindGameObjSpritePackByName("LNM_Hero"));
                    gameobjMan.SetCurrentAnimation("Running");
                    // Launched upward at 10 with a downward acceleration of 0.6 pulling it back,
                    // while running right at 6 with a cap of 8.
                    gameobjMan.SetYVelocity(-10.0f);
                    gameobjMan.SetXVelocity(6.0f);
                    gameobjMan.SetXVelocityMax(8.0f);
                    gameobjMan.SetYAcceleration(0.6f);
                    gameobjMan.SetPosition(m_gameobjEditorNub.GetXPos(), m_gameobjEditorNub.GetYPos());
                    gameobjMan.SetScale(3.0f);
                    gameobjMan.SetOrigin(8.0f, 30.0f);
                    gameobjMan.SetDestructionBounds(-500, -500, 20000, 5000);
                    gameobjMan.SetTilemapParent(m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN]);
                    gameobjMan.SetHitCheckTilemapParent(true);
                    gameobjMan.SetShowTrails(false);
                    // Binds the spawned character to player index 0, matching the player-one input
                    // read above.
                    gameobjMan.SetControllingPlayerData(0);

                    gameobjMan.LoadContent(contentIn);

                    // The camera follows whichever character was spawned most recently.
                    m_cam2dMain.SetTargetGameObj(gameobjMan);
                }
            }

            // Create character
            if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.LeftStick))
            {
                LWObjectTemplate templateHero = LWObjectTemplateLibrary.FindTemplate("CGITB_ChristianGnomeHero");
                LWGameObject gameobjHero = new LWGameObject(this, "Man", templateHero);

                if (gameobjHero != null)
                {
                    AddObjectToGroup(gameobjHero, "Players");

                    // Spawned at the cursor position, the same as the sidescroller character.
                    gameobjHero.SetPosition(m_gameobjEditorNub.GetXPos(), m_gameobjEditorNub.GetYPos());
                    gameobjHero.SetControllingPlayerData(0);
                    gameobjHero.SetTintColor(Color.HotPink);
                    gameobjHero.SetDestructionBounds(-500, -500, 20000, 5000);
                    gameobjHero.SetTilemapParent(m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN]);
                    gameobjHero.SetHitCheckTilemapParent(true);

                    gameobjHero.LoadContent(contentIn);

                    // Retargets the camera away from any earlier spawn.
                    m_cam2dMain.SetTargetGameObj(gameobjHero);
                }
            }

            // Game loop
            m_intPrevMilliseconds += (int)gameTimeIn.ElapsedGameTime.TotalMilliseconds;

            // Fires once more than 10 ms has built up: at 16 ms frames it runs every frame, at 5
            // ms frames it runs on every third frame (5, 10, 15). Resetting to 0 discards the
            // leftover time instead of carrying it over.
            if (m_intPrevMilliseconds > 10)
            {
                m_intPrevMilliseconds = 0;

                if (!m_bScenePaused)
                {
                    m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].UpdateTilemap(gameTimeIn);
                }

                // The cursor still updates while paused, so it can move over a frozen map.
                m_gameobjEditorNub.UpdateObject(gameTimeIn);
            }

            // Gamepad states are refreshed after every input check of this frame; moving this
            // earlier changes which state those checks compare against.
            LWInputHandler.UpdateGamePadStates(gameTimeIn);

            // Base scene update runs last, after the editor's own handling.
            base.Update(gameTimeIn, contentIn);
        }

        /// <summary>
        /// Draws the objects of this GameScene.
        /// </summary>
        /// <param name="gameTimeIn">timing values from the parent Game</param>
        /// <param name="spriteBatchIn">sprite batch drawer to use</param>
        public override void Draw(GameTime gameTimeIn, SpriteBatch spriteBatchIn)
        {
            // Tile map
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].Draw(spriteBatchIn);

            // Draw objects
            foreach(KeyValuePair<string, LWObjectGroup> gameobjgroup in m_mapGameObjGroups)
            {
                // Groups are drawn after the tilemap so objects appear over tiles, in the
                // dictionary's enumeration order.
                gameobjgroup.Value.Draw(spriteBatchIn);
            }

            // Draw editor
            m_gameobjEditorNub.Draw(spriteBatchIn);
        }

        /// <summary>
        /// Saves the tilemap to a backup file.
        /// </summary>
        public void SaveTilemap()
        {
            // A direct cast throws if the parent is not an LWBaseGame, so the null check below
            // only catches a null parent.
            LWBaseGame game = (LWBaseGame)this.m_gameParent;

            if (game != null)
            {
                StorageDevice device = LWFileManager.StorageDevice;

                if (device != null)
                {
                    // The asynchronous open is made synchronous by blocking on its wait handle, so
                    // the calling frame stalls until the container is available.
                    IAsyncResult asyncresult = device.BeginOpenContainer("StorageDemo", null, null);

                    asyncresult.AsyncWaitHandle.WaitOne();

                    StorageContainer container = device.EndOpenContainer(asyncresult);

                    // The wait handle is closed only after EndOpenContainer has used the result.
                    asyncresult.AsyncWaitHandle.Close();

                    string filename = "Backup.tilemap";

                    // Create the file if it doesn't already exist.
                    if (!container.FileExists(filename))
                    {
                        // The created stream is closed at once; the write below reopens the file.
                        Stream stream = container.CreateFile(filename);
                        stream.Close();
                    }

                    // Write tilemap to file
                    using (StreamWriter streamwrite = new StreamWriter(container.OpenFile(filename, FileMode.Create)))
                    {
                        // FileMode.Create truncates an existing file, so each save replaces the
                        // previous backup entirely.
                        m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].WriteToFile(streamwrite);
                    }

                    // Disposed only after the using block has closed the file stream.
                    container.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads the tilemap from an autobackup.
        /// </summary>
        public void LoadAutobackup()
        {
            LWBaseGame game = (LWBaseGame)this.m_gameParent;

            if (game == null)
            {
                return;
            }

            // Opens through the file manager helper rather than the explicit wait used in
            // SaveTilemap; a null result skips loading.
            StorageContainer container = LWFileManager.OpenStorageContainer("StorageDemo");

            string filename = "Backup.tilemap";

            if (container != null)
            {
                // Check to see whether the save exists.
                if (container.FileExists(filename))
                {
                    // Open the file.
                    using (StreamReader streamreader =
                        new StreamReader(container.OpenFile(filename, FileMode.Open)))
                    {
                        if (streamreader != null)
                        {
                            // The content manager is passed so tile art named in the file can be
                            // loaded as the map is rebuilt.
                            m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].LoadFromFile(streamreader, LWFileManager.ContentManager);
                        }
                    }
                }

                // Dispose the container, to commit changes.
                container.Dispose();
            }
        }
    }
}
