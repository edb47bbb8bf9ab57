/*
 * Runs one level: it owns a 2D camera, four tilemap layers and a set of object groups keyed by
 * layer name, updates and draws them, and saves or loads the whole level as a text file of
 * '|'-separated lines. Update is the hub. It handles the pause and editor toggles, updates
 * tilemaps and groups only while unpaused, then applies queued layer moves, counts down the
 * optional game timer, and finally updates the editor nub and the camera. Objects made by
 * CreateObjectFromTemplate are queued rather than added to a group at once, so group membership
 * only changes in ProcessQueue_MoveObjectsToNewLayers. The built-in editor lets the mouse or the
 * first gamepad paint tiles, place templated objects, pan and zoom, and write the scene back with
 * SaveScene. LoadScene reverses this through ParseFromStream, then onLoadingComplete, which loads
 * the textures.
 */
using System;
using System.Linq;
using System.Runtime;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace DraroNix
{
    /// <summary>
    /// Most per-frame and loading methods are virtual, so a derived scene can extend them. Every
    /// tilemap and group lookup uses the LWDefs layer name strings as keys.
    /// </summary>
    public class LWGameScene
    {
        //GAME PAUSED?
        //===========================================================================================
            protected bool                                                              m_bScenePaused;				    //Is game paused?
            /// <summary>
            /// While true, Update skips the tilemap and group updates and the timer countdown. It
            /// still reads input, processes the layer-move queue, and moves the camera and the
            /// editor nub.
            /// </summary>
            public bool ScenePaused { get { return m_bScenePaused;  } set { m_bScenePaused = value; } }

            /// <summary>
            /// Static, so every scene instance shares one counter; Update zeroes it at the start of
            /// each frame, so any count it holds covers at most the current frame.
            /// </summary>
            public static int                                                           intHitCheckCalls;

            protected Game                                                              m_gameParent;
            /// <summary>
            /// Set only after LoadScene succeeds in reading a file; the editor's save key passes it
            /// to SaveScene as the file name, which then gets the .Scene suffix.
            /// </summary>
            protected string                                                            m_strSceneName = "";
            public string SceneName { get { return m_strSceneName; } }
			
			/// <summary>
			/// Created in the constructor with velocity capped at 10 on each axis; Update advances
			/// it every frame, paused or not, and EnterEditorMode detaches it from its follow
			/// target.
			/// </summary>
			protected LWCamera2D 		                                                m_cam2dMain;                    //Holds a 2D camera
    	    /// <summary>
    	    /// Holds the four layers created in the constructor and no method here adds keys, so
    	    /// direct indexing with any other name, such as an unknown layer on a [TILEMAP] line,
    	    /// throws KeyNotFoundException.
    	    /// </summary>
    	    protected Dictionary<string, LWTilemap>                                     m_mapTilemaps;                  //Holds tilemap
    	    /// <summary>
    	    /// Starts with the pickup, enemy, bullet and player groups; AddObjectToGroup adds a
    	    /// group for any unknown name. Update and SaveScene walk every group, while Draw
    	    /// renders only the four starting ones.
    	    /// </summary>
    	    protected Dictionary<string, LWObjectGroup>                                 m_mapGameObjGroups;             //Holds game objects

            /// <summary>
            /// Pending layer moves keyed by object, so an object can be queued only once between
            /// queue runs; a later request for the same object is dropped and the first layer name
            /// is kept.
            /// </summary>
            protected Dictionary<LWBasicObject, string>                                 m_queueObjectsToMoveToNewLayers;
            /// <summary>
            /// Set on the first frame of an editor mouse drag. While set, the camera is positioned
            /// from the start position captured then, not accumulated frame by frame.
            /// </summary>
            protected bool                                                              m_bCameraBeingDragged;
            /// <summary>
            /// Camera position captured when a drag starts; Z is stored, but only X and Y are used
            /// to reposition the camera.
            /// </summary>
            protected Vector3                                                           m_v3CameraPositionPreDrag;

            //ZONES
            //===========================================================================================
                protected Rectangle                                                     m_rectGlobalDestruction;       //Any object that gets outside this region will be destroyed.
                public Rectangle GlobalDestructionRectangle { get { return m_rectGlobalDestruction; } set { m_rectGlobalDestruction = value; } }

            //GAMEPLAY
            //===========================================================================================
                protected int                           m_intGameTimer = LWDefs.INVALID_DATA;   //If timer is greater than -1, a countdonw ticks down. Game ends when timer arrives at zero.
                /// <summary>
                /// Counted in Update calls: each unpaused, in-progress frame subtracts one. A value
                /// of 3 reaches 0 on the third such frame, which resets it to INVALID_DATA and sets
                /// DEFEAT.
                /// </summary>
                public int GameTimer { get { return m_intGameTimer; } set { m_intGameTimer = value; } }

                /// <summary>
                /// Saved and loaded under the [VictoryCondition_TotalItems] tag; when it equals
                /// INVALID_DATA, SaveScene writes no line for it.
                /// </summary>
                public int          m_intVictoryCondition_TotalGifts = LWDefs.INVALID_DATA;
                /// <summary>
                /// An empty string means SaveScene writes no [VictoryCondition_KillEnemy] line;
                /// otherwise the enemy name is saved and loaded under that tag.
                /// </summary>
                public string       m_strVictoryCondition_KillEnemy = "";

                /// <summary>
                /// LoadScene resets it to IN_PROGRESS. The Start-button pause and the timer
                /// countdown act only while it is IN_PROGRESS, and the timer running out sets
                /// DEFEAT.
                /// </summary>
                protected LWDefs.GAMEPLAY_STATUS                    m_gameplayStatus;
                public LWDefs.GAMEPLAY_STATUS GameplayStatus { get { return m_gameplayStatus; } }

                protected string                                    m_strNextLevel = "";
                /// <summary>
                /// Read from the [NextLevel] line and passed unchanged to LoadScene by
                /// LoadNextLevel.
                /// </summary>
                public string NextLevel { get { return m_strNextLevel; } }

            //EDITOR VARS
            //===========================================================================================
                protected LWDefs.EDITOR_MODE                    m_editorMode = LWDefs.EDITOR_MODE.DISABLED;
                /// <summary>
                /// DISABLED means normal play, ENABLED is editing, and PICK_SIMPLE_TILE shows the
                /// tilesheet for choosing a tile; IsEditorEnabled treats both of the last two as
                /// editing.
                /// </summary>
                public LWDefs.EDITOR_MODE EditorMode { get { return m_editorMode; } set { m_editorMode = value; } }
                /// <summary>
                /// Object picked by the first gamepad X press; the next X press attaches it to
                /// another object under the nub and then clears it.
                /// </summary>
                protected LWBasicObject                         m_objCurEditorSelection = null;
                /// <summary>
                /// Cursor object that shows what the next click places: it tracks the mouse when no
                /// pad is connected and otherwise moves by right-stick velocity. A null
                /// ObjectTemplate on it means a plain tile is selected.
                /// </summary>
                protected LWTilemapObject                       m_gameobjEditorNub;
                /// <summary>
                /// Kept within 0 to template count minus one by AdjustEditorObjectIndex, which
                /// wraps at both ends.
                /// </summary>
                protected int                                   m_intEditorObjIndex = 0;                    //When in EDITOR mode, this determines the index of the GAME OBJ to spawn.
                /// <summary>
                /// Layer that placing, deleting and whole-layer clearing act on; the D-pad or the L
                /// key cycles it through the four tilemap names.
                /// </summary>
                protected string                                m_strTileLayerBeingEdited = LWDefs.TILEMAP_LAYER_MAIN;
                /// <summary>
                /// When true, Draw in editor mode shows only the edited layer among near
                /// background, main and foreground; HandleEditorInput toggles it.
                /// </summary>
                private bool                                    m_bEditor_HideOtherLayers = true;

                //Tilesheet for picking simple tiles
                private LWBasicObject                           m_objSimpleTileSpritesheet;
                /// <summary>
                /// Tracks how far Up and Down have scrolled the tilesheet image, in steps of 64
                /// pixels, so the mouse position can be mapped back onto sheet coordinates when
                /// picking.
                /// </summary>
                private Vector2                                 m_v2SimpleTileSpritesheetOffset = new Vector2(0, 0);

                /// <summary>
                /// Grid visibility, camera position and camera follow target are saved by
                /// EnterEditorMode and restored when Update switches the editor off.
                /// </summary>
                private bool                                    m_bPreEdit_GridState = false;
                private Vector2                                 m_v2PreEdit_CameraPosition = new Vector2(0, 0);
                private LWBasicObject                           m_PreEdit_objCameraTarget = null;

            //BACKGROUND
            //===========================================================================================
                protected string                                m_strBGImage = "";
                /// <summary>
                /// Content asset name; LoadContent loads a texture only when it is non-empty, and
                /// LoadScene clears it before parsing.
                /// </summary>
                public string BGImage { get { return m_strBGImage; } set { m_strBGImage = value; } }
                /// <summary>
                /// Loaded by LoadContent; LoadScene sets it to null, so no background is drawn
                /// until onLoadingComplete calls LoadContent again.
                /// </summary>
                protected Texture2D                             m_tex2dBGImage = null;
                protected Color                                 m_colorBG = Color.CornflowerBlue;
                /// <summary>
                /// Saved and loaded as three byte components only, so alpha is never stored;
                /// LoadScene does not reset it, so a scene file with no [BGColor] line keeps the
                /// previous colour.
                /// </summary>
                public Color BGColor { get { return m_colorBG; } set { m_colorBG = value; } }

            //MUSIC
            //===========================================================================================
                protected string                                m_strMusic = "";
                /// <summary>
                /// Asset name that onLoadingComplete plays when non-empty; LoadScene clears it
                /// before parsing.
                /// </summary>
                public string Music { get { return m_strMusic; } }

            //RENDERING
            //===========================================================================================
                protected Color									m_colObjectTintOverride = Color.Transparent;
                /// <summary>
                /// Defaults to Color.Transparent, and LoadScene restores that value on every load.
                /// </summary>
                public Color ObjectTintOverride { get { return m_colObjectTintOverride; } set { m_colObjectTintOverride = value; } }

        //===========================================================================================
        //===========================================================================================
            public LWGameScene(Game gameParentIn)
            {
                // Scenes start unpaused and outside the editor; Initialize must still run before
                // Update, because the editor nub is created there.
                m_bScenePaused = false;
                m_editorMode = LWDefs.EDITOR_MODE.DISABLED;

                //Camera
                m_cam2dMain = new LWCamera2D(this, "MainCamera");
                m_cam2dMain.SetXVelocityMax(10);
                m_cam2dMain.SetYVelocityMax(10);
                m_gameParent = gameParentIn;

                //Object Groups
                m_mapGameObjGroups = new Dictionary<string, LWObjectGroup>();
                // The four default groups. Draw renders exactly these, in the order enemy, pickup,
                // bullet, player, and LoadScene clears all of them except the player group.
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PICKUP] = new LWObjectGroup(this);
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_ENEMY] = new LWObjectGroup(this);
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_BULLET] = new LWObjectGroup(this);
                m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER] = new LWObjectGroup(this);

                //Tilemaps
                m_mapTilemaps = new Dictionary<string, LWTilemap>();
                // All four layers must exist from the start, because GetTilemap_Main, Update, Draw
                // and SaveScene index them without checks.
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG] = new LWTilemap(this, LWDefs.TILEMAP_LAYER_FG);
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN] = new LWTilemap(this, LWDefs.TILEMAP_LAYER_MAIN);
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG] = new LWTilemap(this, LWDefs.TILEMAP_LAYER_NEAR_BG);
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_FAR_BG] = new LWTilemap(this, LWDefs.TILEMAP_LAYER_FAR_BG);
                
                //Other
                m_queueObjectsToMoveToNewLayers = new Dictionary<LWBasicObject, string>();
            }

        /// <summary>
        /// Must run before Draw or any editor input, since the nub is created here and Draw,
        /// EnterEditorMode and HandleEditorInput use it without a null check. The nub starts from
        /// template 0, hidden, and with movement applied so that right-stick velocities move it.
        /// </summary>
        public virtual void Initialize()
        {
            //Editor Nub
            m_gameobjEditorNub = new LWTilemapObject(this, "EditorNub", LWObjectTemplateLibrary.FindTemplateByIndex(0), null);
            m_gameobjEditorNub.SetApplyMovement(true);
            m_gameobjEditorNub.SetXVelocityMax(10);
            m_gameobjEditorNub.SetYVelocityMax(10);
            m_gameobjEditorNub.Hide();
        }

        /// <summary>
        /// Loads the background texture, if named, and each tilemap's content through
        /// LWFileManager.ContentManager; onLoadingComplete calls it again after every successful
        /// scene load.
        /// </summary>
        public virtual void LoadContent(ContentManager Content)
        {
            //Background image
            if (m_strBGImage != "")
            {
                m_tex2dBGImage = LWFileManager.ContentManager.Load<Texture2D>(m_strBGImage);
            }

            //Tilemaps
            foreach (KeyValuePair<string, LWTilemap> pair in m_mapTilemaps)
            {
                pair.Value.LoadContent(LWFileManager.ContentManager);
            }
        }

        /// <summary>
        /// Converts the mouse's screen X into world X, taking the camera position as the centre of
        /// the viewport. For example, mouse X 100, camera X 500 and viewport width 800 give 100 +
        /// 500 - 400 = 200.
        /// </summary>
        public int CalcWorldXFromMousePos()
        {
            return (int)((Mouse.GetState().X + m_cam2dMain.GetXPos() - (m_cam2dMain.ViewportWidth / 2)));
        }

        /// <summary>
        /// Same mapping for Y using the viewport height; the result is truncated to an int.
        /// </summary>
        public int CalcWorldYFromMousePos()
        {
            return (int)((Mouse.GetState().Y + m_cam2dMain.GetYPos() - (m_cam2dMain.ViewportHeight / 2)));
        }
        /// <summary>
        /// Adds the change as given. A result at or below zero ends the game with DEFEAT on the
        /// next unpaused, in-progress Update, unless it equals INVALID_DATA, which turns the
        /// countdown off.
        /// </summary>
        public void AdjustGameTimer(int intChangeIn)
        {
            m_intGameTimer += intChangeIn;
        }

        /// <summary>
        /// Input comes first, so a pause or editor toggle takes effect in the same frame. Queued
        /// layer moves are applied after the groups update, so an object created during an update
        /// joins its group at the end of that frame and is first updated on the next one.
        /// </summary>
        public virtual void Update(GameTime gameTimeIn, ContentManager contentIn)
        {
            // Reset at the start of every frame so the shared counter covers only the current
            // frame.
            intHitCheckCalls = 0;

            // Only the lead player's Start button toggles pause, and only while IN_PROGRESS, so a
            // finished game can't be paused or unpaused this way.
            if (LWInputHandler.WasButtonPressed((PlayerIndex)(LWGameplaySession.LeadPlayerIndex), Buttons.Start) && GameplayStatus == LWDefs.GAMEPLAY_STATUS.IN_PROGRESS)
            {
                ScenePaused = !ScenePaused;
            }

            //Check for triggering the EDITOR MODE
            if (LWInputHandler.WasKeyPressed(Keys.E) || LWInputHandler.WasKeyPressed(Keys.Escape))
            {
                //Toggle editor mode
                if (m_editorMode != LWDefs.EDITOR_MODE.DISABLED)
                {
                    // Leaving the editor always unpauses, even if the game was paused before
                    // entry, then restores the grid state, camera position and follow target saved
                    // by EnterEditorMode.
                    m_bScenePaused = false;
                    m_editorMode = LWDefs.EDITOR_MODE.DISABLED;
                    m_gameobjEditorNub.Hide();
                    if (m_objSimpleTileSpritesheet != null)
                    {
                        m_objSimpleTileSpritesheet.Hide();
                    }

                    GetTilemap_Main().DrawGrid = m_bPreEdit_GridState;
                    // The target is cleared before the saved position is applied, then reattached
                    // if there was one.
                    m_cam2dMain.SetTargetGameObj(null);
                    m_cam2dMain.SetPosition(m_v2PreEdit_CameraPosition.X, m_v2PreEdit_CameraPosition.Y);
                    if (m_PreEdit_objCameraTarget != null)
                    {
                        // The saved target is cast to LWGameObject, so a follow target of any
                        // other type throws InvalidCastException here.
                        m_cam2dMain.SetTargetGameObj((LWGameObject)m_PreEdit_objCameraTarget);
                    }
                }
                else
                {
                    // E or Escape enters the editor from play; the same keys leave it from either
                    // editor mode, including tile picking.
                    EnterEditorMode();
                }
            }

            //Editor Mode Input
            if (m_editorMode != LWDefs.EDITOR_MODE.DISABLED)
            {
                // EnterEditorMode pauses the scene, so edits are normally made while tilemaps and
                // groups are frozen, although the lead player's Start button can still unpause.
                HandleEditorInput();
            }

            //TILEMAPS
            //--------------------------------
            if (m_bScenePaused == false)
            {
                // Only the main and foreground tilemaps are updated; the two background layers get
                // no update here.
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].UpdateTilemap(gameTimeIn);
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG].UpdateTilemap(gameTimeIn);

                //GAME OBJECT LAYERS
                //--------------------------------
                foreach (KeyValuePair<string, LWObjectGroup> pair in m_mapGameObjGroups)
                {
                    //Update all GAME OBJECTS
                    pair.Value.UpdateObjects(gameTimeIn);

                }
            }

            //CHECK FOR OBJECTS MOVING BETWEEN LAYERS
            //-------------------------------------------
            ProcessQueue_MoveObjectsToNewLayers();
			
			//GAMEPLAY
			//--------------------------------
			if (m_bScenePaused == false && m_gameplayStatus == LWDefs.GAMEPLAY_STATUS.IN_PROGRESS && m_intGameTimer != LWDefs.INVALID_DATA)
            {
                //Count down game timer, if there is one
                m_intGameTimer--;
                // Using <= 0 also catches a timer that was set to zero or below, which then ends
                // the game on the next in-progress frame.
                if (m_intGameTimer <= 0)
                {
                    // Setting the sentinel stops the countdown, so DEFEAT is set only once per
                    // timer run.
                    m_intGameTimer   = LWDefs.INVALID_DATA;
                    SetGameplayStatus(LWDefs.GAMEPLAY_STATUS.DEFEAT);
                }
            }

            //EDITOR NUB (for following mouse, paste as game objects)
            if (m_gameobjEditorNub != null)
            {
                // Updated even while paused, so the velocity set from the right stick keeps moving
                // the nub during editing.
                m_gameobjEditorNub.UpdateObject(gameTimeIn);
            }

            //CAMERA
            //--------------------------------
            if (m_cam2dMain != null)
            {
                // The camera updates last, after objects and the nub have moved, and it still
                // updates while paused.
                m_cam2dMain.UpdateObject(gameTimeIn);
            }
        }

        /// <summary>
        /// The base only stores the value, so any reaction to DEFEAT or victory has to come from an
        /// override or from callers reading GameplayStatus.
        /// </summary>
        public virtual void SetGameplayStatus(LWDefs.GAMEPLAY_STATUS gameplayStatusIn)
        {
            m_gameplayStatus = gameplayStatusIn;
        }
        
        //EDITOR MODE STUFF!
        //=========================================================================================================
            public void HandleEditorInput() 
            {
                //Toggle the SIMPLE TILE picker
                if (LWInputHandler.WasKeyPressed(Keys.Space))
                {
                    // Space toggles tile picking; a second Space, or a left click while picking,
                    // returns to ENABLED.
                    if (m_editorMode == LWDefs.EDITOR_MODE.PICK_SIMPLE_TILE)
                    {
                        LeaveEditorMode_PickSimpleTile();
                    }
                    else
                    {
                        // Entering pick mode creates the sheet image once and reuses it later, and
                        // reloads it from the main tilemap's default sheet. It also turns the nub
                        // into a tile cursor by dropping its template, which is what later tells
                        // the placement code to plot a plain tile.
                        m_editorMode = LWDefs.EDITOR_MODE.PICK_SIMPLE_TILE;
                        if (m_objSimpleTileSpritesheet == null)
                        {
                            m_objSimpleTileSpritesheet = new LWBasicObject(this, "Simple Tilesheet Image");
                        }

                        m_objSimpleTileSpritesheet.LoadContent(LWFileManager.ContentManager, GetTilemap_Main().DefaultTilesheet);
                        m_objSimpleTileSpritesheet.Unhide();

                        m_gameobjEditorNub.ClearSpritePack();
                        m_gameobjEditorNub.ObjectTemplate = null;
                        m_gameobjEditorNub.LoadContent(LWFileManager.ContentManager, GetTilemap_Main().DefaultTilesheet);
                        // While showing a single tile, the nub is drawn at three times its size.
                        m_gameobjEditorNub.SetScale(3.0f);

                        if (m_objSimpleTileSpritesheet != null)
                        {
                            // Places the sheet's top-left at the view's top-left, using the same
                            // centre-to-corner shift as CalcWorldXFromMousePos, so screen pixel
                            // (0,0) lies over sheet pixel (0,0).
                            m_objSimpleTileSpritesheet.SetPosition(m_cam2dMain.GetXPos() - (m_cam2dMain.ViewportWidth / 2), m_cam2dMain.GetYPos() - (m_cam2dMain.ViewportHeight / 2));
                        }

                        // The offset goes back to zero because the sheet has just been moved back
                        // to the view's corner.
                        m_v2SimpleTileSpritesheetOffset.X = 0;
                        m_v2SimpleTileSpritesheetOffset.Y = 0;
                    }
                }

				//Set hotspots for the world to reward AI and destroy that outside of zone bounds
				if (LWInputHandler.WasKeyPressed(Keys.D0, true, true, false)) 
				{
					// Digits 0 to 4, checked with the extra flags passed to WasKeyPressed, set the
					// AI destruction destination of main-tilemap zones 0 to 4 to the mouse's world
					// position; the else-if chain changes at most one zone per frame.
					int intX = CalcWorldXFromMousePos();
					int intY = CalcWorldYFromMousePos();
					GetTilemap_Main().GetTilemapZoneFromMasterList(0).AIDestructionDestination = new Vector2(intX, intY);
				}
				else if (LWInputHandler.WasKeyPressed(Keys.D1, true, true, false)) 
				{
					int intX = CalcWorldXFromMousePos();
					int intY = CalcWorldYFromMousePos();
					// Zone 1 is fetched first to test for null, and its destination is set only
					// when the zone exists.
					LWTilemapZone zone = GetTilemap_Main().GetTilemapZoneFromMasterList(1);
					if (zone != null) 
					{
						GetTilemap_Main().GetTilemapZoneFromMasterList(1).AIDestructionDestination = new Vector2(intX, intY);
					}
				}
				else if (LWInputHandler.WasKeyPressed(Keys.D2, true, true, false)) 
				{
					int intX = CalcWorldXFromMousePos();
					int intY = CalcWorldYFromMousePos();
					GetTilemap_Main().GetTilemapZoneFromMasterList(2).AIDestructionDestination = new Vector2(intX, intY);
				}
				else if (LWInputHandler.WasKeyPressed(Keys.D3, true, true, false)) 
				{
					int intX = CalcWorldXFromMousePos();
					int intY = CalcWorldYFromMousePos();
					GetTilemap_Main().GetTilemapZoneFromMasterList(3).AIDestructionDestination = new Vector2(intX, intY);
				}
				else if (LWInputHandler.WasKeyPressed(Keys.D4, true, true, false)) 
				{
					int intX = CalcWorldXFromMousePos();
					int intY = CalcWorldYFromMousePos();
					GetTilemap_Main().GetTilemapZoneFromMasterList(4).AIDestructionDestination = new Vector2(intX, intY);
				}
				
                // Whether gamepad one is connected decides whether the mouse places the nub; when
                // connected, only the right-stick velocity below moves it.
                GamePadState state = GamePad.GetState(PlayerIndex.One);

                //Adjust position of the EDITOR NUB
                if (state.IsConnected == false)
                {
                    // Places the nub at the mouse's world position minus its own width and height.
                    // For example, mouse world position (200,150) and a 16 by 16 nub give
                    // (184,134).
                    m_gameobjEditorNub.SetPosition(Mouse.GetState().X + m_cam2dMain.GetXPos() - (m_cam2dMain.ViewportWidth / 2) - m_gameobjEditorNub.CalcWidth(),
                                                Mouse.GetState().Y + m_cam2dMain.GetYPos() - (m_cam2dMain.ViewportHeight / 2) - m_gameobjEditorNub.CalcHeight());
                }

                //=======================================================================
                //                  [ PICK A SIMPLE TILE MODE ]
                //=======================================================================
                if (m_editorMode == LWDefs.EDITOR_MODE.PICK_SIMPLE_TILE)
                {
                    // A click leaves pick mode; the rectangle still set below stays on the nub,
                    // and a later plain-tile placement copies it.
                    if (LWInputHandler.WasLeftMouseBtnPressed())
                    {
                        LeaveEditorMode_PickSimpleTile();
                    }

                    //Move tile map, up and down
                    if (LWInputHandler.WasKeyPressed(Keys.Up))
                    {
                        // Up and Down move the sheet by 64 pixels (four 16-pixel rows), and the
                        // offset is tracked so that picking still maps the mouse onto the correct
                        // sheet row.
                        m_objSimpleTileSpritesheet.AdjustYPos(-(16 * 4));
                        m_v2SimpleTileSpritesheetOffset.Y -= (16 * 4);
                    }

                    if (LWInputHandler.WasKeyPressed(Keys.Down))
                    {
                        m_objSimpleTileSpritesheet.AdjustYPos(16 * 4);
                        m_v2SimpleTileSpritesheetOffset.Y += (16 * 4);
                    }

                    // Subtracts the scroll offset from the mouse position and snaps the result
                    // down to a 16-pixel grid to get the source rectangle on the sheet. For
                    // example, mouse (37,90) with offset Y -64 gives X 16*2 = 32 and Y 16*(154/16
                    // → 9) = 144.
                    int intX = 16 * (int)((Mouse.GetState().X - m_v2SimpleTileSpritesheetOffset.X) / 16.0f);
                    int intY = 16 * (int)((Mouse.GetState().Y - m_v2SimpleTileSpritesheetOffset.Y) / 16.0f);

                    // Truncation toward zero already maps -1 to -15 to zero, so these clamps catch
                    // -16 and below, which occur when the mouse is above or left of the scrolled
                    // sheet.
                    intX = Math.Max(intX, 0);
                    intY = Math.Max(intY, 0);

                    m_gameobjEditorNub.DrawSourceRectangleOverride = new Rectangle(intX, intY, 16, 16);

                    // Returning here skips panning, placing and deleting, so a picking click never
                    // also plots a tile on the map.
                    return;
                }
                   
                //DRAGGING MOUSE 
                //-------------------------------------------
                if (LWInputHandler.IsMouseBeingDragged == true)
                {
                    // On the first dragged frame the start position is captured; each later frame
                    // sets the camera to that start minus the drag change reported by
                    // LWInputHandler, so start X 300 and a drag value of 50 give X 250.
                    if (m_bCameraBeingDragged == false)
                    {
                        m_bCameraBeingDragged = true;
                        m_v3CameraPositionPreDrag.X = m_cam2dMain.GetXPos();
                        m_v3CameraPositionPreDrag.Y = m_cam2dMain.GetYPos();
                        m_v3CameraPositionPreDrag.Z = m_cam2dMain.GetZPos();
                    }

                    float fDragX = LWInputHandler.CalcChangeInMouseDragPosition_X();
                    float fDragY = LWInputHandler.CalcChangeInMouseDragPosition_Y();

                    m_cam2dMain.SetPosition(m_v3CameraPositionPreDrag.X - fDragX, m_v3CameraPositionPreDrag.Y - fDragY);
                }
                else
                {
                    // Clearing the flag makes the next drag capture a fresh start position.
                    m_bCameraBeingDragged = false;
                }

                //SCROLL WHEEL
                //-------------------------------------------
                if (LWInputHandler.CalcChangeInScrollWheel() != 0)
                {
                    // Alt plus the wheel zooms by a fixed 0.025 in the wheel's direction per frame
                    // in which it moved, however far it turned; without Alt, the wheel steps the
                    // object index by one.
                    if (LWInputHandler.IsKeyDown(Keys.LeftAlt) || LWInputHandler.IsKeyDown(Keys.RightAlt))
                    {
                        if (LWInputHandler.CalcChangeInScrollWheel() > 0)
                        {
                            m_cam2dMain.AdjustZoom(0.025f);
                        }
                        else
                        {
                            m_cam2dMain.AdjustZoom(-0.025f);
                        }
                    }
                    else
                    {
                        //Cycle through OBJECT LIST (GAMEOBJECT_MasterList) or TILE INDEX (if just using tileset)
                        if (LWInputHandler.CalcChangeInScrollWheel() > 0)
                        {
                            //Cycle through your proto object list
                            AdjustEditorObjectIndex(1);
                        }
                        else
                        {
                            AdjustEditorObjectIndex(-1);
                        }
                    }
                }
                  
                // Inside this block the right stick sets the nub's velocity: each axis is scaled
                // by 5 and truncated, so a deflection below 0.2 gives zero.
                GamePadState statePad1 = GamePad.GetState(PlayerIndex.One);
                {
                    //CONTROL ANALOG STICKS
                    int intXMove = 0;
                    int intYMove = 0;

                    GamePadThumbSticks gamepadThumbSticks = statePad1.ThumbSticks;

                    intXMove = (int)(gamepadThumbSticks.Right.X * 5);
                    m_gameobjEditorNub.SetXVelocity(intXMove);
                    intYMove = (int)(GamePad.GetState(PlayerIndex.One).ThumbSticks.Right.Y * 5);
                    // Y is negated because stick-up is positive, while screen Y, and so world Y
                    // here, grows downward.
                    m_gameobjEditorNub.SetYVelocity(-intYMove);
                                      
                    //CYCLE EDITOR OBJECT
                    if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.LeftShoulder))
                    {
                        // Shoulder presses step the object index like the scroll wheel does;
                        // holding both also clears the edited layer further down.
                        AdjustEditorObjectIndex(-1);
                    }

                    if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.RightShoulder))
                    {
                        AdjustEditorObjectIndex(1); 
                    }

                    //CYCLE EDIT LEVEL
                    if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.DPadUp) || LWInputHandler.WasKeyPressed(Keys.L))
                    {
                        // DPadUp or L cycles main, foreground, far background, near background and
                        // back to main; DPadDown walks the same cycle in reverse. Any other layer
                        // name is left unchanged.
                        if (m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_MAIN)
                        {
                            m_strTileLayerBeingEdited = LWDefs.TILEMAP_LAYER_FG;
                        }
                        else if (m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_FG)
                        {
                            m_strTileLayerBeingEdited = LWDefs.TILEMAP_LAYER_FAR_BG;
                        }
                        else if (m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_FAR_BG)
                        {
                            m_strTileLayerBeingEdited = LWDefs.TILEMAP_LAYER_NEAR_BG;
                        }
                        else if (m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_NEAR_BG)
                        {
                            m_strTileLayerBeingEdited = LWDefs.TILEMAP_LAYER_MAIN;
                        }
                    }

                    if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.DPadDown))
                    {
                        if (m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_MAIN)
                        {
                            m_strTileLayerBeingEdited = LWDefs.TILEMAP_LAYER_NEAR_BG;
                        }
                        else if (m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_NEAR_BG)
                        {
                            m_strTileLayerBeingEdited = LWDefs.TILEMAP_LAYER_FAR_BG;
                        }
                        else if (m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_FAR_BG)
                        {
                            m_strTileLayerBeingEdited = LWDefs.TILEMAP_LAYER_FG;
                        }
                        else if (m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_FG)
                        {
                            m_strTileLayerBeingEdited = LWDefs.TILEMAP_LAYER_MAIN;
                        }
                    }
		               
                    //FLIP EDITOR NUB
                    if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.Y) || LWInputHandler.WasKeyPressed(Keys.H))
                    {
                        // The flip is copied to plain tiles and tilemap objects when they are
                        // placed; free objects spawned from templates don't receive it.
                        m_gameobjEditorNub.ToggleFlipHorizontal();
                    }

                    //TOGGLE GRID
                    if (LWInputHandler.WasKeyPressed(Keys.G))
                    {
                        // G toggles only the main tilemap's grid; leaving the editor restores the
                        // grid state saved on entry.
                        GetTilemap_Main().DrawGrid = !GetTilemap_Main().DrawGrid;
                    }

                    //GRAB AN OBJECT (CURRENTLY JUST RETURNS IT!
                    if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.X))
                    {
                        //Select a game object
                        if (m_objCurEditorSelection == null)
                        {
                            // The first X press selects the first tilemap object under the nub,
                            // searching layers in dictionary order; groups are not searched.
                            m_objCurEditorSelection = GetFirstObjectAtLocation((int)m_gameobjEditorNub.GetXPos(), (int)m_gameobjEditorNub.GetYPos(), null);
                        }
                        else //Assign an attachement
                        {
                            // A second press looks for an object under the nub other than the
                            // selection and attaches the selection to it; the selection is cleared
                            // even when nothing was found.
                            LWBasicObject attachmentParentObj = GetFirstObjectAtLocation((int)m_gameobjEditorNub.GetXPos(), (int)m_gameobjEditorNub.GetYPos(), m_objCurEditorSelection);
                            if (attachmentParentObj != null)
                            {
                                attachmentParentObj.AddAttachedObject(m_objCurEditorSelection);
                            }

                            //Unselect the object after making an attachment
                            m_objCurEditorSelection = null;
                        }
                    }

                    // Tile indices come from integer division by the edited layer's tile size,
                    // which truncates toward zero in C#: with 16-pixel tiles, world (40,-5) gives
                    // tile (2,0).
                    int intMouseX = CalcWorldXFromMousePos();
                    int intMouseY = CalcWorldYFromMousePos();
                    
                    int intTileX = intMouseX / m_mapTilemaps[m_strTileLayerBeingEdited].TilePixelWidth;
                    int intTileY = intMouseY / m_mapTilemaps[m_strTileLayerBeingEdited].TilePixelHeight;      

                    //PLOT A SIMPLE TILE OR DROP AN OBJECT
                    if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.RightTrigger) ||
                        LWInputHandler.WasLeftMouseBtnPressed() ||
                        ((Mouse.GetState().LeftButton == ButtonState.Pressed) &&
                            (m_mapTilemaps[m_strTileLayerBeingEdited].GetTilemapObjectAtPosition(intMouseX, intMouseY) == null))) //Using mouse to paint and that position is EMPTY
                    {
                        // Fires on a right-trigger press, a fresh left click, or while the left
                        // button is held over a cell of the edited layer with no tilemap object,
                        // so dragging paints only empty cells. Nothing is placed unless the layer
                        // reports IsInitialized.
                        if (m_mapTilemaps[m_strTileLayerBeingEdited] != null && m_mapTilemaps[m_strTileLayerBeingEdited].IsInitialized == true)
                        {
                            //Place a simple tile
                            if (m_gameobjEditorNub.ObjectTemplate == null)
                            {
                                // A null nub template means a plain tile from the picker: the new
                                // tile copies the nub's picked source rectangle, flip and texture.
                                // Out-of-bounds cells are ignored.
                                if (m_mapTilemaps[m_strTileLayerBeingEdited].IsTileInBounds(intTileX, intTileY) == true)
                                {
                                    //Place tilemap object
                                    LWTilemapObject tilemapObj = m_mapTilemaps[m_strTileLayerBeingEdited].CreateNewTilemapObject("", null, intTileX, intTileY);
                                    tilemapObj.DrawSourceRectangleOverride = m_gameobjEditorNub.DrawSourceRectangleOverride;
                                    tilemapObj.FlipHorizontal = m_gameobjEditorNub.FlipHorizontal;
                                    tilemapObj.LoadContent(LWFileManager.ContentManager, m_gameobjEditorNub.TextureName);
                                }
                            }
                            //Place an object (either GameObject or TileObject)
                            else
                            {
                                // The template is looked up again by the editor index. The three
                                // listed object types become free objects at the nub's pixel
                                // position; every other type is stored as a tilemap object in the
                                // clicked cell.
                                LWObjectTemplate template = LWObjectTemplateLibrary.FindTemplateByIndex(m_intEditorObjIndex);
                                if (template.ObjectType == "GameObject" || template.ObjectType == "BasicObject" || template.ObjectType == "SidescrollerObject")
                                {
                                    LWBasicObject spawnedObject = CreateObjectFromTemplate(template, true);
                                    spawnedObject.SetPosition(m_gameobjEditorNub.GetXPos(), m_gameobjEditorNub.GetYPos());
                                    spawnedObject.SetTilemapParent(m_mapTilemaps[m_strTileLayerBeingEdited]); //THIS IS VERY IMPORTANT IF THE ENGINE TRIES TO USE THE hitCheckWorldTile EVERY FRAME!
                                    // Marked like objects read back from [OBJECT] lines.
                                    spawnedObject.WasPlacedByEditor = true;
                                }
                                else
                                {
                                    if (m_mapTilemaps[m_strTileLayerBeingEdited].IsTileInBounds(intTileX, intTileY) == true && template != null)
                                    {
                                        //Place tilemap object
                                        LWTilemapObject tilemapObj = m_mapTilemaps[m_strTileLayerBeingEdited].CreateNewTilemapObject("", template, intTileX, intTileY);
                                        tilemapObj.LoadContent(LWFileManager.ContentManager);
                                        tilemapObj.FlipHorizontal = m_gameobjEditorNub.FlipHorizontal;

                                        // A spawner tile gets one spawn definition, for the fixed
                                        // template name given here, with likelihood 0.5.
                                        if (tilemapObj.GetTileType() == (int)LWTilemapObject.TILE_TYPE.SPAWN_OBJECTS)
                                        {
                                            LWSpawnDef spawnDef = new LWSpawnDef("EI2_BigBallOfAcid");
                                            spawnDef.Likelihood = 0.5f;
                                            tilemapObj.AddSpawnDef(spawnDef);
                                        }

                                    }
                                }
                            }
                        }
                    }

                    //DELETE!
                    if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.LeftTrigger) || LWInputHandler.WasRightMouseBtnPressed())
                    {
                        // Right click or left trigger clears the cell under the mouse on the
                        // edited layer, but only when the layer is initialized and the cell is in
                        // bounds.
                        if (m_mapTilemaps[m_strTileLayerBeingEdited] != null && m_mapTilemaps[m_strTileLayerBeingEdited].IsInitialized == true &&
                                m_mapTilemaps[m_strTileLayerBeingEdited].IsTileInBounds(intTileX, intTileY) == true)
                        {
                            m_mapTilemaps[m_strTileLayerBeingEdited].ClearTile(intTileX, intTileY);
                        }                
                    }
		    
                    //SAVE TILESET (RIGHT STICK button or CTRL + S)
                    if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.RightStick) || (LWInputHandler.WasKeyPressed(Keys.S) && LWInputHandler.IsKeyDown(Keys.LeftControl)))
                    {
                        // Saves to the storage container under the current scene name; because
                        // LoadScene checks the container before the title Data folder, a saved
                        // copy is what later loads of that name read.
                        SaveScene(m_strSceneName);
                    }
                    
                    //Toggle hit detection display
                    if (LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.Back))
                    {
                        // Back calls ToggleGridDisplay on the main layer, whichever layer is being
                        // edited.
                        m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].ToggleGridDisplay();
                    }

                    if (LWInputHandler.WasKeyPressed(Keys.H, true, true, false))
                    {
                        m_bEditor_HideOtherLayers = !m_bEditor_HideOtherLayers;
                    }                    

                    //Clear entire tile layer
                    if (LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.RightShoulder) && LWInputHandler.IsButtonDown(PlayerIndex.One, Buttons.LeftShoulder))
                    {
                        // Holding both shoulder buttons clears the edited layer on every frame
                        // they stay down.
                        m_mapTilemaps[m_strTileLayerBeingEdited].Clear();
                    }

                    // A digit value from LWInputHandler toggles that zone ID on the main tilemap
                    // at the nub's position.
                    int intNumKey = LWInputHandler.GetNumericKeypressAsValue();
                    if (intNumKey != LWDefs.INVALID_DATA)
                    {
                        GetTilemap_Main().ToggleTilemapZoneIDAtPosition(intNumKey, m_gameobjEditorNub.GetXPos(), m_gameobjEditorNub.GetYPos());
                    }
                }
            }

            /// <summary>
            /// Pauses the scene and saves the grid state, the camera's base position and its follow
            /// target before changing them, so the exit branch in Update can restore them; the
            /// camera is then detached from its target while editing.
            /// </summary>
            public void EnterEditorMode()
            {
                m_bScenePaused = true;
                m_editorMode = LWDefs.EDITOR_MODE.ENABLED;
                m_gameobjEditorNub.Unhide();
                m_bPreEdit_GridState = GetTilemap_Main().DrawGrid;
                GetTilemap_Main().DrawGrid = true;

                //Store desired camera position
                m_v2PreEdit_CameraPosition.X = m_cam2dMain.GetBasePostion().X;
                m_v2PreEdit_CameraPosition.Y = m_cam2dMain.GetBasePostion().Y;
                m_PreEdit_objCameraTarget = m_cam2dMain.TargetGameObject;
                m_cam2dMain.SetTargetGameObj(null);
            }

            /// <summary>
            /// Returns to ENABLED; the nub keeps the picked tile and no template, so the next
            /// placement plots that tile.
            /// </summary>
            private void LeaveEditorMode_PickSimpleTile()
            {
                m_editorMode = LWDefs.EDITOR_MODE.ENABLED;
                if (m_objSimpleTileSpritesheet != null)
                {
                    m_objSimpleTileSpritesheet.Hide();   
                }
            }

            /// <summary>
            /// True for both editing modes; Draw uses it to decide whether layers may be hidden.
            /// </summary>
            public bool IsEditorEnabled()
            {
                if (m_editorMode == LWDefs.EDITOR_MODE.ENABLED || m_editorMode == LWDefs.EDITOR_MODE.PICK_SIMPLE_TILE)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Wraps at both ends: with 5 templates, -1 becomes 4 and 5 becomes 0. The nub is then
            /// reset and rebuilt from the selected template, which also ends plain-tile placement,
            /// because the nub's template is no longer null.
            /// </summary>
            private void AdjustEditorObjectIndex(int intChangeIn)
            {
                m_intEditorObjIndex += intChangeIn;

                if (m_intEditorObjIndex < 0)
                {
                    m_intEditorObjIndex = LWObjectTemplateLibrary.GetTemplateCount() - 1;
                }
                else if (m_intEditorObjIndex >= LWObjectTemplateLibrary.GetTemplateCount())
                {
                    m_intEditorObjIndex = 0;
                }

                m_gameobjEditorNub.ClearAll();
                m_gameobjEditorNub.ObjectTemplate = LWObjectTemplateLibrary.FindTemplateByIndex(m_intEditorObjIndex);
                m_gameobjEditorNub.SetDataFromTemplate();
                m_gameobjEditorNub.LoadContent(LWFileManager.ContentManager);
            }

            /// <summary>
            /// Delegates to the player group. The null check covers a null entry, but the key
            /// itself must exist, as it does from the constructor onward.
            /// </summary>
            public LWBasicObject FindClosestPlayerObject(float fXIn, float fYIn, LWDataPool ruleDataIn)
            {
                if (m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER] == null)
                {
                    return null;
                }

                return m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER].FindClosestObject(fXIn, fYIn, ruleDataIn);
            }

        /// <summary>
        /// Draws back to front: background image, near-background and main tiles, then the enemy,
        /// pickup, bullet and player groups, then foreground tiles, and the editor overlays last.
        /// The far-background layer and any groups added later by AddObjectToGroup are not drawn
        /// here.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatchIn)
        {
            //Draw BACKGROUND IMAGE first!
            if (m_tex2dBGImage != null)
            {                
                // Places the image at the top-left of a fixed 1200 by 720 view, shifted by the
                // camera's value from its movement bounds; for camera (1000,500) and an X value of
                // 40, X is 1000 - 600 - 40 = 360.
                int intWorldX = ((int)m_cam2dMain.GetXPos()) - (1200 / 2) - m_cam2dMain.CalcXPosAsPercentageInRelationToMovementBounds();
                int intWorldY = ((int)m_cam2dMain.GetYPos()) - (720 / 2) - m_cam2dMain.CalcYPosAsPercentageInRelationToMovementBounds();

                // The image is drawn at three times its size, with no source rectangle and depth
                // 0.
                spriteBatchIn.Draw(m_tex2dBGImage, new Vector2(intWorldX, intWorldY), null, Color.White, 0.0f, new Vector2(0, 0), 3.0f, SpriteEffects.None, 0.0f);
            }

            //Draw Tilemap Layers (Background any objects, objects, foreground)
            if (IsEditorEnabled() == true)
            {
                // In the editor with hiding on, only the edited layer among these is drawn; with
                // hiding off, everything draws as in play.
                if (m_bEditor_HideOtherLayers == false || m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_NEAR_BG)
                {
                    m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG].Draw(spriteBatchIn);
                }

                if (m_bEditor_HideOtherLayers == false || m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_MAIN)
                {
                    m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].Draw(spriteBatchIn);
                }
            }
            else
            {
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG].Draw(spriteBatchIn);
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].Draw(spriteBatchIn);
            }
            
            m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_ENEMY].Draw(spriteBatchIn);
            m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PICKUP].Draw(spriteBatchIn);
            m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_BULLET].Draw(spriteBatchIn);
            m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PLAYER].Draw(spriteBatchIn);

            if (IsEditorEnabled() == true)
            {
                if (m_bEditor_HideOtherLayers == false || m_strTileLayerBeingEdited == LWDefs.TILEMAP_LAYER_FG)
                {
                    m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG].Draw(spriteBatchIn);
                }
            }
            else
            {
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG].Draw(spriteBatchIn);
            }

            //EDITOR OBJECTS
            if (m_objSimpleTileSpritesheet != null)
            {
                m_objSimpleTileSpritesheet.Draw(spriteBatchIn);
            }

            // Drawn last, so it appears over everything; there is no null check, so Initialize
            // must already have run.
            m_gameobjEditorNub.Draw(spriteBatchIn);
        }

        /// <summary>
        /// Takes objects from the engine pools according to the template's ObjectType string; a
        /// null template or any other type returns null. With bAddToGroup, the object is only
        /// queued for its preferred layer and joins that group when the queue is next processed.
        /// </summary>
        public virtual LWBasicObject CreateObjectFromTemplate(LWObjectTemplate templateIn, bool bAddToGroup)
        {
            if (templateIn == null)
            {
                return null;
            }

            if (templateIn.ObjectType == "GameObject")
            {
                LWGameObject newObject = LWEngine.GetGameObjectFromPool(this, "GeneratedGameObj", templateIn);
                if (bAddToGroup == true)
                {
                    AddToQueue_MoveObjectToNewLayer(newObject, templateIn.PreferedObjectLayer);
                }

                return newObject;
            }
            else if (templateIn.ObjectType == "BasicObject")
            {
                LWBasicObject newObject = LWEngine.GetBasicObjectFromPool(this, "GeneratedBasicObj", templateIn);
                if (bAddToGroup == true)
                {
                    AddToQueue_MoveObjectToNewLayer(newObject, templateIn.PreferedObjectLayer);
                }

                return newObject;
            }
            else if (templateIn.ObjectType == "SidescrollerObject")
            {
                LWSidescrollerObject newObject = LWEngine.GetSidescrollerObjectFromPool(this, "GeneratedSideScrollerObj", templateIn);
                if (bAddToGroup == true)
                {
                    AddToQueue_MoveObjectToNewLayer(newObject, templateIn.PreferedObjectLayer);
                }

                return newObject;
            }
            
            return null;
        }

        public virtual void CreateObjectsFromSpawnDef(LWSpawnDef spawnDefIn, int intXIn, int intYIn, LWTilemap tilemapParentToSetIn, LWBasicObject parentObjectIn)
        {
            // The definition is marked as spawned before the template lookup, so a name that finds
            // no template still counts as spawned while creating nothing.
            spawnDefIn.HasBeenSpawned = true;
                        
            LWObjectTemplate template = LWObjectTemplateLibrary.FindTemplate(spawnDefIn.SpawnObjTemplate);
            if (template != null)
            {
                // One object is created and given the position, an optional lifetime, a tilemap
                // parent that defaults to the main layer, and the parent object's PlayerOwnership
                // when a parent is given.
                LWBasicObject spawnedObj = CreateObjectFromTemplate(template, true);
                spawnedObj.SetPosition(intXIn, intYIn);

                int intLifetime = spawnDefIn.CalcLifetime();
                if (intLifetime != LWDefs.INVALID_DATA)
                {
                    spawnedObj.SetDestructionTimer(intLifetime);
                }

                if (tilemapParentToSetIn != null)
                {   
                    spawnedObj.SetTilemapParent(tilemapParentToSetIn);
                }
                else
                {
                    spawnedObj.SetTilemapParent(GetTilemap_Main());
                }

                if (parentObjectIn != null)
                {
                    spawnedObj.PlayerOwnership = parentObjectIn.PlayerOwnership;
                }

                // Attachment needs both the flag and a parent object.
                if (spawnDefIn.AttachToParentObj == true && parentObjectIn != null)
                {
                    parentObjectIn.AddAttachedObject(spawnedObj);
                }

                //Play sound FX
                if (spawnDefIn.SoundFX != null && spawnDefIn.SoundFX != "")
                {
                    LWSoundsystem.playSingleSound(spawnDefIn.SoundFX);
                }
            }
        }

        /// <summary>
        /// An unknown group name gets a new group first, even Particles, whose group then stays
        /// empty, because particle objects are handed to the foreground tilemap instead.
        /// </summary>
        public virtual void AddObjectToGroup(LWBasicObject objectIn, string strGroupIn)
        {
            LWObjectGroup       foundGroup;
            if (m_mapGameObjGroups.TryGetValue(strGroupIn, out foundGroup) == false)    //Group name not found? Create it
            {
                LWObjectGroup newGroup = new LWObjectGroup(this);
                m_mapGameObjGroups[strGroupIn] = newGroup;
                foundGroup = newGroup;
            }

            if (strGroupIn == "Particles")
            {
                GetTilemap_FG().AddParticle(objectIn);
                return;
            }
            
            foundGroup.AddObject(objectIn);
        }

        /// <summary>
        /// First request wins; a later request for an object already in the queue is dropped until
        /// the queue is processed.
        /// </summary>
        public void AddToQueue_MoveObjectToNewLayer(LWBasicObject objectIn, string strLayerIn)
        {
            if (m_queueObjectsToMoveToNewLayers.ContainsKey(objectIn) == false)
            {
                m_queueObjectsToMoveToNewLayers.Add(objectIn, strLayerIn);
            }
        }

        /// <summary>
        /// Each queued object is removed from every group before being added to its target, so it
        /// ends up in a single group even if it was already in the target; a Particles move removes
        /// it from all groups and gives it to the foreground tilemap.
        /// </summary>
        public void ProcessQueue_MoveObjectsToNewLayers()
        {
            if (m_queueObjectsToMoveToNewLayers.Count() == 0)
            {
                return;
            }

            foreach (KeyValuePair<LWBasicObject, string> objPair in m_queueObjectsToMoveToNewLayers)
            {
                //Remove from ALL layers
                foreach (KeyValuePair<string, LWObjectGroup> groupPair in m_mapGameObjGroups)
                {
                    groupPair.Value.Remove(objPair.Key);
                }

                //Add to new layer
                AddObjectToGroup(objPair.Key, objPair.Value);
            }

            // Cleared only after the loop, since changing a Dictionary during foreach throws.
            m_queueObjectsToMoveToNewLayers.Clear();
        }

        public LWBasicObject HitCheckGameObjectLayer(LWBasicObject objectIn, string strGroupIn, bool bUseBoundingRectIn)
        {
            LWObjectGroup foundGroup;
            // An unknown group name returns null, which callers can't tell apart from no hit.
            if (m_mapGameObjGroups.TryGetValue(strGroupIn, out foundGroup) == false)
            {
                return null;
            }

            return foundGroup.HitCheck(objectIn, bUseBoundingRectIn);
        }

        public virtual LWBasicObject AddParticleToFromTemplate(string strTilemapLayerIn, LWSpawnDef spawnDefIn, int intXIn, int intYIn)
        {
            LWTilemap tilemapFound;
            // An unknown layer name falls back to the main tilemap.
            if (m_mapTilemaps.TryGetValue(strTilemapLayerIn, out tilemapFound) == true)
            {
                return tilemapFound.AddParticleFromTemplate(spawnDefIn, intXIn, intYIn);
            }

            return GetTilemap_Main().AddParticleFromTemplate(spawnDefIn, intXIn, intYIn);
        }

        public LWTilemap GetTilemap_Main()
        {
            // These getters index directly and rely on the constructor's four layers.
            return m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN];
        }

        public LWTilemap GetTilemap_FG()
        {
            return m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG];
        }

        public LWTilemap GetTilemap_NearBG()
        {
            return m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG];
        }

        /// <summary>
        /// Searches tilemap objects only, layer by layer in dictionary order. If a layer's object
        /// at that spot is the ignored one, that layer is skipped and the next layer is tried.
        /// </summary>
        public LWBasicObject GetFirstObjectAtLocation(int intXIn, int intYIn, LWBasicObject objectToIgnoreIn)
        {
            LWBasicObject gameObjFound = null;
            foreach (KeyValuePair<string, LWTilemap> pair in m_mapTilemaps) 
            {
                gameObjFound = pair.Value.GetTilemapObjectAtPosition(intXIn, intYIn);
                if (gameObjFound != null && gameObjFound != objectToIgnoreIn)
                {
                    return gameObjFound;
                }
            }

            return null;
        }

        /// <summary>
        /// Tilemaps are searched before groups and the first match is returned, so a name that
        /// appears twice resolves to whichever is found first.
        /// </summary>
        public LWBasicObject FindObjectByName(string strNameIn)
        {
            LWBasicObject gameObjFound = null;
            foreach (KeyValuePair<string, LWTilemap> pair in m_mapTilemaps)
            {
                gameObjFound = pair.Value.FindTileObjectByName(strNameIn);
                if (gameObjFound != null)
                {
                    return gameObjFound;
                }
            }

            foreach (KeyValuePair<string, LWObjectGroup> pair in m_mapGameObjGroups)
            {
                gameObjFound = pair.Value.FindObjectByName(strNameIn);
                if (gameObjFound != null)
                {
                    return gameObjFound;
                }
            }

            return null;
        }

        public LWCamera2D GetMainCamera()
        {
            return m_cam2dMain;
        }

        /// <summary>
        /// Does nothing in the base class; it is virtual, so a derived scene can handle messages.
        /// </summary>
        public virtual void SendMessage(string strMsgIn)
        {
        }
        
        /// <summary>
        /// Deletes and recreates the file so writing starts empty. It then writes a fixed sequence:
        /// the timer, optional victory lines, the colour, optional music, image and next level,
        /// every object group, and finally the four tilemaps from far background to foreground.
        /// </summary>
        public void SaveScene(string strFilenameIn)
        {
            // The container name is a fixed literal shared with LoadScene; both must match for a
            // saved scene to be found.
            StorageContainer container = LWFileManager.OpenStorageContainer("Elfsquad7");
            
            string strFilename = strFilenameIn + "";
            strFilename += ".Scene";
            if (container.FileExists(strFilename))
            {
                container.DeleteFile(strFilename);
            }
            
            // Creating and closing an empty file first means the OpenOrCreate below always opens a
            // fresh file.
            Stream stream = container.CreateFile(strFilename);
            stream.Close();
            
            using (StreamWriter streamWriter = new StreamWriter(container.OpenFile(strFilename, FileMode.OpenOrCreate)))
            {
                // Written even when the timer is INVALID_DATA; a timer of 300 gives the line
                // [GameTimer]|300.
                streamWriter.Write("[GameTimer]|");
                streamWriter.WriteLine(m_intGameTimer);

                if (m_intVictoryCondition_TotalGifts != LWDefs.INVALID_DATA)
                {
                    streamWriter.Write("[VictoryCondition_TotalItems]|");
                    streamWriter.WriteLine(m_intVictoryCondition_TotalGifts);
                }

                if (m_strVictoryCondition_KillEnemy != "")
                {
                    streamWriter.Write("[VictoryCondition_KillEnemy]|");
                    streamWriter.WriteLine(m_strVictoryCondition_KillEnemy);
                }

                //BG COLOR
                streamWriter.Write("[BGColor]|");
                // A colour of (100,149,237) writes [BGColor]|100|149|237; alpha is not written.
                streamWriter.Write(m_colorBG.R);
                streamWriter.Write("|");
                streamWriter.Write(m_colorBG.G);
                streamWriter.Write("|");
                streamWriter.WriteLine(m_colorBG.B);

                //MUSIC
                if (m_strMusic != "")
                {
                    streamWriter.Write("[Music]|");
                    streamWriter.WriteLine(m_strMusic);
                }

                //BG IMAGE
                if (m_strBGImage != "")
                {
                    streamWriter.Write("[BGImage]|");
                    streamWriter.WriteLine(m_strBGImage);
                }

                //NEXT LEVEL
                if (m_strNextLevel != "")
                {
                    streamWriter.Write("[NextLevel]|");
                    streamWriter.WriteLine(m_strNextLevel);
                }

                //OBJECT LAYERS
                foreach (KeyValuePair<string, LWObjectGroup> pair in m_mapGameObjGroups)
                {
                    pair.Value.WriteToFile(streamWriter);
                }

                //TILEMAPS
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_FAR_BG].WriteToFile(streamWriter);
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG].WriteToFile(streamWriter);
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].WriteToFile(streamWriter);
                m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG].WriteToFile(streamWriter);
            }

            // Disposed after the using block has closed the writer, so the file is complete before
            // the container goes.
            container.Dispose();         
        }

        public void LoadNextLevel()
        {
            // Goes through the full LoadScene reset, so the current level is cleared even if no
            // file for the next one is found.
            LoadScene(m_strNextLevel);
        }

        /// <summary>
        /// Resets per-level state and clears layers before reading. It then tries the user storage
        /// container first and the title's Data folder second, so a saved copy overrides the
        /// shipped one. The player group is not cleared, so player objects carry over, and the
        /// scene name and onLoadingComplete apply only when a file was read.
        /// </summary>
        public virtual void LoadScene(string strFilenameIn)
        {
            m_gameplayStatus                        = LWDefs.GAMEPLAY_STATUS.IN_PROGRESS;
            m_intVictoryCondition_TotalGifts        = LWDefs.INVALID_DATA;
            m_strVictoryCondition_KillEnemy         = "";
            m_strMusic                              = "";
            m_strNextLevel                          = "";
            ObjectTintOverride                      = Color.Transparent;
            ScenePaused                             = false;

            //Clear current game objects
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FG].Clear();
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN].Clear();
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_NEAR_BG].Clear();
            m_mapTilemaps[LWDefs.TILEMAP_LAYER_FAR_BG].Clear();
            m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_ENEMY].Clear();
            m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_PICKUP].Clear();
            m_mapGameObjGroups[LWDefs.GAMEOBJ_LAYER_BULLET].Clear();

            //Load map
            m_strBGImage                            = "";
            // The texture is dropped here and reloaded only by onLoadingComplete, so a failed load
            // leaves no background image.
            m_tex2dBGImage                          = null;

            bool bLoadedFile                        = false;
            StorageContainer container              = LWFileManager.OpenStorageContainer("Elfsquad7");

            string strFilename = strFilenameIn + "";
            strFilename += ".Scene";
            if (container != null && container.FileExists(strFilename))
            {   
                using (StreamReader streamReader = new StreamReader(container.OpenFile(strFilename, FileMode.Open)))
                {
                    if (streamReader != null)
                    {
                        ParseFromStream(streamReader);
                        bLoadedFile = true;
                    }
                }
            }

            if (container != null)
            {
                container.Dispose();
            }
            
            if (bLoadedFile == false)
            {
                // Fallback path is Data/ plus the name plus .Scene, read through TitleContainer; a
                // missing file is swallowed, leaving bLoadedFile false.
                strFilename = "Data/" + strFilenameIn + "";
                strFilename += ".Scene";

                try
                {
                    using (Stream titleStream = TitleContainer.OpenStream(strFilename))
                    {
                        StreamReader streamReader = new StreamReader(titleStream);
                        if (streamReader != null)
                        {
                            ParseFromStream(streamReader);
                            bLoadedFile = true;
                        }

                        titleStream.Close();
                    }
                }
                catch (System.IO.FileNotFoundException)
                {
                }
            }

            if (bLoadedFile == true)
            {
                // The name is set only on success, so after a failed load, saving still uses the
                // previous name.
                m_strSceneName = strFilenameIn;
                onLoadingComplete();
            }
        }

        /// <summary>
        /// Reads a line on each pass and dispatches on the first '|' token; empty lines, the null
        /// returned at end of stream and unknown tags are skipped. The do-while reads at least once
        /// and stops at EndOfStream, which a tilemap's LoadFromFile can also reach.
        /// </summary>
        public virtual void ParseFromStream(StreamReader streamReaderIn)
        {
            do
            {
                string strLine = streamReaderIn.ReadLine();

                if (strLine != null && strLine != "")
                {
                    string[] strLineTOKENS = strLine.Split('|');

                    //Set BG Color
                    if (strLineTOKENS[0] == "[BGColor]")
                    {
                        // Only RGB are set, so alpha keeps its previous value; a component outside
                        // 0 to 255 makes Convert.ToByte throw OverflowException.
                        m_colorBG.R = Convert.ToByte(strLineTOKENS[1]);
                        m_colorBG.G = Convert.ToByte(strLineTOKENS[2]);
                        m_colorBG.B = Convert.ToByte(strLineTOKENS[3]);
                    }
                    //Background image
                    else if (strLineTOKENS[0] == "[BGImage]")
                    {
                        m_strBGImage = strLineTOKENS[1];
                    }
                    //Set music
                    else if (strLineTOKENS[0] == "[Music]" )
                    {
                        m_strMusic = strLineTOKENS[1];
                    }
                    //Game Timer
                    else if (strLineTOKENS[0] == "[GameTimer]")
                    {
                        m_intGameTimer = Convert.ToInt32(strLineTOKENS[1]);
                    }
                    else if (strLineTOKENS[0] == "[VictoryCondition_TotalItems]")
                    {
                        m_intVictoryCondition_TotalGifts = Convert.ToInt32(strLineTOKENS[1]);
                    }
                    else if (strLineTOKENS[0] == "[VictoryCondition_KillEnemy]")
                    {
                        m_strVictoryCondition_KillEnemy = strLineTOKENS[1];
                    }
                    else if (strLineTOKENS[0] == "[NextLevel]")
                    {
                        m_strNextLevel = strLineTOKENS[1];
                    }
                    //Place GAMEOBJECT
                    else if (strLineTOKENS[0] == "[OBJECT]")
                    {
                        // [OBJECT] fields: 1 and 2 are X and Y, 3 the template name, 4 and 5 the
                        // horizontal and vertical flips as True or False, 6 an attachment parent
                        // name (empty for none), and 7 the tilemap layer.
                        int intGameObjX    = Convert.ToInt32(strLineTOKENS[1]);
                        int intGameObjY    = Convert.ToInt32(strLineTOKENS[2]);
                        bool bIsHorizFlipped    = Convert.ToBoolean(strLineTOKENS[4]);
                        bool bIsVertFlipped     = Convert.ToBoolean(strLineTOKENS[5]);
                        LWObjectTemplate template = LWObjectTemplateLibrary.FindTemplate(strLineTOKENS[3]);

                        if (template != null)
                        {
                            // Objects are queued into their preferred group rather than added
                            // directly, so they join it when the queue is next processed.
                            LWBasicObject newObject = CreateObjectFromTemplate(template, true);
                            newObject.SetPosition(intGameObjX, intGameObjY);
                            newObject.FlipHorizontal = bIsHorizFlipped;
                            newObject.FlipVertical = bIsVertFlipped;
                            newObject.WasPlacedByEditor = true;
                            if (strLineTOKENS[6] != "")
                            {
                                // Only the name is stored; no attachment is made here.
                                newObject.PostLoadData_AttachmentParent = strLineTOKENS[6];
                            }
                            // An unknown layer name falls back to the main tilemap instead of
                            // throwing.
                            if (m_mapTilemaps.ContainsKey(strLineTOKENS[7]) == true)
                            {
                                newObject.SetTilemapParent(m_mapTilemaps[strLineTOKENS[7]]);
                            }
                            else
                            {
                                newObject.SetTilemapParent(GetTilemap_Main());
                            }
                        }
                    }
                    //Load TILEMAP
                    else if (strLineTOKENS[0] == "[TILEMAP]")
                    {
                        // Token 5 is the layer name and must be one of the four keys; token 6,
                        // when present, names the default tilesheet, otherwise a fixed sheet name
                        // is used. The layer then reads its own following lines from the same
                        // reader.
                        m_mapTilemaps[strLineTOKENS[5]].Clear();
                        if (strLineTOKENS.Count() >= 7)
                        {
                            m_mapTilemaps[strLineTOKENS[5]].DefaultTilesheet = strLineTOKENS[6];
                        }
                        else
                        {
                            m_mapTilemaps[strLineTOKENS[5]].DefaultTilesheet = "EleL_MainTiles_01a";
                        }

                        m_mapTilemaps[strLineTOKENS[5]].LoadFromFile(streamReaderIn, LWFileManager.ContentManager);
                    }
                }

            } while (!streamReaderIn.EndOfStream);
        }

        /// <summary>
        /// Runs after a successful LoadScene. It starts the music only when LWUIManager says the
        /// main game is displayed, lets each tilemap finish its post-load work, then loads the
        /// background texture and tilemap content through LoadContent.
        /// </summary>
        public void onLoadingComplete()
        {
            //EXPERIMENT!
            if (m_strMusic != "" && LWUIManager.ShouldMainGameBeDisplayed() == true)
            {
                LWSoundsystem.PlayMusic(m_strMusic);
            }

            foreach (KeyValuePair<string, LWTilemap> pair in m_mapTilemaps)
            {
                pair.Value.PerformPostLoadCleanup();
            }
            
            LoadContent(LWFileManager.ContentManager);
        }
    }
}
