/*
 * A scene that adds a flat list of UI objects on top of the base scene's tilemap and game object
 * groups. Objects enter the list through the New* factory methods, which position them and load a
 * texture or template before calling AddObject, or through LoadFromFile, which builds them from a
 * space-separated text description. List order matters: FindUIObject returns the first match by
 * InternalName, file parent links resolve only against objects already listed, and Draw paints in
 * list order so later objects sit on top. Update advances the scene only when not paused, but
 * always updates the UI objects and passes them the mouse position and left clicks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DraroNix
{
    public class LWBasicWindow : LWGameScene
    {
        #region vars

        /// <summary>
        /// Holds the window's UI objects in insertion order, which is also their update and draw
        /// order.
        /// </summary>
        protected List<LWUIObject> m_aUIObjects;
        protected string m_strScreenName;

        protected bool m_bShouldDisplayMainGame;

        // only used during MP games
        protected bool m_bWaitingForInitialPlayer;

        #endregion vars

        #region accessors/mutators

        public string ScreenName { get { return m_strScreenName; } set { m_strScreenName = value; } }

        public bool ShouldDisplayMainGame { get { return m_bShouldDisplayMainGame; } set { m_bShouldDisplayMainGame = value; } }

        // only used during MP games
        public bool WaitingForInitialPlayer { get { return m_bWaitingForInitialPlayer; } set { m_bWaitingForInitialPlayer = value; } }
        #endregion accessors/mutators

        public LWBasicWindow(Game gameParentIn)
            : base(gameParentIn)
        {
            m_aUIObjects = new List<LWUIObject>();
            m_strScreenName = "";
            m_bShouldDisplayMainGame = false;
        }

        /// <summary>
        /// An empty name becomes UIObject plus the current list count, e.g. the fourth object added
        /// (count 3) is named UIObject3. The count covers every UI object in the list, including
        /// buttons and status bars.
        /// </summary>
        public LWUIObject NewUIObject(string strObjectNameIn, int intXIn, int intYIn, string strTextureNameIn, Rectangle rectDrawSourceIn)
        {
            // new object will have generic name if missing passed name
            if (strObjectNameIn == "")
            {
                strObjectNameIn = "UIObject" + m_aUIObjects.Count().ToString();
            }

            // new object will be defined by x, y, texture name
            LWUIObject loNew = new LWUIObject(this, strObjectNameIn);
            loNew.SetXPos(intXIn);
            loNew.SetYPos(intYIn);
            loNew.DrawSourceRectangleOverride = rectDrawSourceIn;
            loNew.LoadContent(LWFileManager.ContentManager, strTextureNameIn);

            AddObject(loNew);

            return loNew;
        }

        // overloaded version for templates
        public LWUIObject NewUIObject(string strObjectNameIn, int intXIn, int intYIn, string strTemplateIn)
        {
            // look up the template we're trying to use
            LWObjectTemplate template = LWObjectTemplateLibrary.FindTemplate(strTemplateIn);

            // new object will have generic name if missing passed name
            if (strObjectNameIn == "")
            {
                strObjectNameIn = "UIObject" + m_aUIObjects.Count().ToString();
            }

            // new object will be defined by x, y, object template name
            LWUIObject loNew = new LWUIObject(this, strObjectNameIn);
            loNew.SetXPos(intXIn);
            loNew.SetYPos(intYIn);

            // The object is configured from the named template. Unlike NewButton, this overload
            // adds the object to the list whether or not a template by that name is found.
            loNew.SetObjectTemplate(strTemplateIn);

            AddObject(loNew);

            return loNew;
        }

        public LWUIButton NewButton(string strObjectNameIn, int intXIn, int intYIn, string strTemplateIn)
        {
            LWObjectTemplate template = LWObjectTemplateLibrary.FindTemplate(strTemplateIn);
            // An unknown template name returns null before anything is created or added, so
            // callers must check the result. An empty name is kept as is, with no generated
            // default.
            if (template == null)
            {
                return null;
            }
            LWUIButton loNew = new LWUIButton(this, strObjectNameIn);
            loNew.SetXPos(intXIn);
            loNew.SetYPos(intYIn);
            loNew.SetObjectTemplate(strTemplateIn);

            AddObject(loNew);

            return loNew;
        }

        public LWUIStatusBar NewStatusBar(string strObjectNameIn, int intXIn, int intYIn, string strTextureNameIn, Rectangle rectDrawSourceIn)
        {
            // new object will have generic name if missing passed name
            if (strObjectNameIn == "")
            {
                // Status bars get the prefix StatusBar, numbered from the same shared list count,
                // e.g. StatusBar5 when five UI objects already exist.
                strObjectNameIn = "StatusBar" + m_aUIObjects.Count().ToString();
            }

            // new object will be defined by x, y, texture name
            LWUIStatusBar loNew = new LWUIStatusBar(this, strObjectNameIn);
            loNew.SetXPos(intXIn);
            loNew.SetYPos(intYIn);
            loNew.DrawSourceRectangleOverride = rectDrawSourceIn;

            loNew.LoadContent(LWFileManager.ContentManager, strTextureNameIn);

            AddObject(loNew);

            return loNew;
        }

        /// <summary>
        /// The factory methods append through here; the file parser adds to the list directly
        /// instead.
        /// </summary>
        public void AddObject(LWUIObject objectIn)
        {
            m_aUIObjects.Add(objectIn);
        }

        /// <summary>
        /// A linear scan that returns the first object whose InternalName equals the name, so a
        /// duplicate name hides later objects. An empty name or no match yields null, and null
        /// entries are passed over.
        /// </summary>
        public LWUIObject FindUIObject(string strNameIn)
        {
            if (strNameIn == String.Empty)
            {
                return null;
            }

            int intNumUIObjects = m_aUIObjects.Count();
            for (int i = 0; i < intNumUIObjects; i++)
            {
                if (m_aUIObjects[i] != null)
                {
                    if (m_aUIObjects[i].InternalName == strNameIn)
                    {
                        return m_aUIObjects[i];
                    }
                }
            }

            return null;
        }

        public void LoadFromFile(string strFilenameIn)	// load window components from file
        {
            try
            {
                // TitleContainer opens the file from the game's title storage. Only
                // FileNotFoundException is caught, so a missing file leaves the window unchanged
                // while other errors reach the caller.
                using (Stream fileStreamIn = TitleContainer.OpenStream(strFilenameIn))
                {
                    StreamReader streamReaderIn = new StreamReader(fileStreamIn);

                    if (streamReaderIn != null)
                    {
                        ParseWindowFromStream(streamReaderIn);
                    }
                    fileStreamIn.Close();
                }
            }
            catch (FileNotFoundException)
            {
            }

        }

        /// <summary>
        /// Each line is a keyword and a value separated by single spaces, e.g. X 120.5 or OBJID
        /// okButton. Only the first word after the keyword is used, so values cannot contain
        /// spaces.
        /// </summary>
        private void ParseWindowFromStream(StreamReader streamReaderIn)
        {
            string strLineIn = null;
            string[] strLineSplit;

            // new object we're currently parsing/setting data of
            LWUIObject loCurObject = null;

            // read line from file and determine what do with it
            do
            {
                // read from file and skip if we find a blank line
                strLineIn = streamReaderIn.ReadLine();
                // ReadLine returns null at end of stream, so an empty file passes through once and
                // creates nothing.
                if (strLineIn != null && strLineIn != "")
                {
                    strLineSplit = strLineIn.Split(' ');

                    // OBJECT opens a block. The new object is named NewObj until an OBJID line
                    // renames it and goes straight into the list, and following lines apply to it
                    // until !OBJECT. Lines outside a block are ignored.
                    if (strLineSplit[0] == "OBJECT")
                    {
                        // create new object
                        loCurObject = new LWUIObject(this, "NewObj");

                        // add new object to list
                        m_aUIObjects.Add(loCurObject);
                    }
                    else if (loCurObject != null) // we should always be working with an object in the subnodes
                    {
                        if (strLineSplit[0] == "!OBJECT")
                        {
                            loCurObject = null;
                        }
                        else if (strLineSplit[0] == "X")
                        {
                            // Positions are parsed with the invariant culture, so a dot is always
                            // the decimal separator; the size and alpha values below must be
                            // integers.
                            loCurObject.SetXPos(float.Parse(strLineSplit[1], CultureInfo.InvariantCulture));
                        }
                        else if (strLineSplit[0] == "Y")
                        {
                            loCurObject.SetYPos(float.Parse(strLineSplit[1], CultureInfo.InvariantCulture));
                        }
                        else if (strLineSplit[0] == "EXPANDEDW")
                        {
                            loCurObject.Width = System.Convert.ToInt32(strLineSplit[1]);
                        }
                        else if (strLineSplit[0] == "EXPANDEDH")
                        {
                            loCurObject.Height = System.Convert.ToInt32(strLineSplit[1]);
                        }
                        else if (strLineSplit[0] == "ALPHAVALUE1")
                        {
                            loCurObject.Transparency = System.Convert.ToInt32(strLineSplit[1]);
                        }
                        else if (strLineSplit[0] == "OBJID")
                        {
                            loCurObject.InternalName = strLineSplit[1];
                        }
                        else if (strLineSplit[0] == "PARENTID")
                        {
                            // The parent is looked up only among objects already listed, so a
                            // PARENTID naming an object defined later in the file, or not at all,
                            // passes null.
                            loCurObject.SetParentObject(FindUIObject(strLineSplit[1]));
                        }
                        else if (strLineSplit[0] == "IMAGEFILE")
                        {
                            // generate filename to use
                            string strSetFilename = "./Screens/";
                            // Image paths are relative to ./Screens/, e.g. IMAGEFILE title.png
                            // loads ./Screens/title.png using the game's graphics device.
                            strSetFilename = strSetFilename + strLineSplit[1];

                            // load image of object
                            loCurObject.LoadContentFromFile(LWFileManager.ContentManager, strSetFilename, m_gameParent.GraphicsDevice);
                        }
                    }
                }
            } while (streamReaderIn.EndOfStream == false);
        }

        public virtual void Unhide()
        {
        }

        /// <summary>
        /// Empty hook for subclasses; this class's Update does not call it.
        /// </summary>
        public virtual void HandleInput(GameTime gameTimeIn)
        {

        }

        public override void Update(GameTime gameTimeIn, ContentManager contentIn)
        {
            // pause updating if so instructed
            if (!m_bScenePaused)
            {
                // update the background tilemap
                LWTilemap tilemap = m_mapTilemaps[LWDefs.TILEMAP_LAYER_MAIN];
                // Only the main tilemap layer is updated here.
                tilemap.UpdateTilemap(gameTimeIn);

                // update game objects
                foreach (KeyValuePair<string, LWObjectGroup> loGroup in m_mapGameObjGroups)
                {
                    loGroup.Value.UpdateObjects(gameTimeIn);
                }
            }

            // Queued layer moves are applied every frame, paused or not, after the object updates
            // that may queue them.
            ProcessQueue_MoveObjectsToNewLayers();

            // The click is sampled once per frame, and every UI object is handed the same click
            // and mouse position in list order.
            bool bMouseBtnPressed = LWInputHandler.WasLeftMouseBtnPressed();

            int intMouseX = Mouse.GetState().X;
            int intMouseY = Mouse.GetState().Y;

            int intNumUIObjects = m_aUIObjects.Count();
            for (int i = 0; i < intNumUIObjects; i++)
            {
                // update function will update all animations related to object
                m_aUIObjects[i].UpdateObject(gameTimeIn);

                // mouse functions
                m_aUIObjects[i].IsMouseOver(intMouseX, intMouseY);

                if (bMouseBtnPressed)
                {
                    m_aUIObjects[i].OnMouseButtonPress_Left(intMouseX, intMouseY);
                }
            }
        }

        public override void Draw(GameTime gameTimeIn, SpriteBatch spriteBatchIn)
        {
            // first draw the background image, if there is one
            if (m_tex2dBGImage != null)
            {
                // The background is stretched 2 pixels past each viewport edge, e.g. an 800x600
                // viewport gives a rectangle at (-2,-2) sized 804x604.
                Rectangle boundingRect = new Rectangle(-2, -2, m_gameParent.GraphicsDevice.Viewport.Width + 4, m_gameParent.GraphicsDevice.Viewport.Height + 4);
                spriteBatchIn.Draw(m_tex2dBGImage, boundingRect, Color.White);
            }

            // next draw the window on top of it
            int intNumUIObjects = m_aUIObjects.Count();
            for (int i = 0; i < intNumUIObjects; i++)
            {
                m_aUIObjects[i].Draw(spriteBatchIn);
            }
        }

    } // end class LWBasicWindow
} // end namespace
