/*
 * Tracks UI windows by name in a static dictionary, plus one active window. Update and Draw
 * forward only to the active window and do nothing when none is set. Switching the active window
 * by name unhides it, and the main scene's music is started when the new window lets the main game
 * show. Init must run before any other member, because it creates the dictionary.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DraroNix
{
    public static class LWUIManager
    {
        /// <summary>
        /// Keyed by each window's ScreenName.
        /// </summary>
        private static Dictionary<string, LWBasicWindow> m_mapWindows;
        private static List<LWBasicWindow> m_aWindowQueue;
        private static LWBasicWindow m_activeWindow;
        private static LWGameScene m_mainGameScene;


        public static LWGameScene MainGameScene { get { return m_mainGameScene; } set { m_mainGameScene = value; } }


        public static void Init()
        {
            m_mapWindows = new Dictionary<string, LWBasicWindow>();
            m_aWindowQueue = new List<LWBasicWindow>();
            m_activeWindow = null;
            m_mainGameScene = null;
        }

        public static void AddWindow(LWBasicWindow windowIn, bool bSetAsActive)
        {
            // A window with an existing ScreenName replaces the stored one. If the old window was
            // active, m_activeWindow still refers to it until the active window is changed.
            m_mapWindows[windowIn.ScreenName] = windowIn;
            if (bSetAsActive == true)
            {
                // The previously active window is not hidden here; only the new one is unhidden.
                m_activeWindow = windowIn;
                m_activeWindow.Unhide();
            }
        }

        public static void AddObjectToWindow(string strWindowNameIn, LWUIObject objectIn)
        {
            if (m_mapWindows.ContainsKey(strWindowNameIn) == false)
            {
                return;
            }

            // Unknown window names are ignored, and the object's SceneParent is left unchanged.
            m_mapWindows[strWindowNameIn].AddObject(objectIn);

            objectIn.SceneParent = m_mapWindows[strWindowNameIn];
        }

        public static LWBasicWindow FindWindowByName(string strNameIn)
        {
            if (m_mapWindows.ContainsKey(strNameIn) == false)
            {
                return null;
            }

            return m_mapWindows[strNameIn];
        }

        public static LWUIObject FindUIObjectInScreen(string strWindowIn, string strObjectIn)
        {
            if (m_mapWindows.ContainsKey(strWindowIn) == false)
            {
                return null;
            }

            return m_mapWindows[strWindowIn].FindUIObject(strObjectIn);
        }

        public static void HideUIObjectInScreen(string strWindowIn, string strObjectIn)
        {
            if (m_mapWindows.ContainsKey(strWindowIn) == false)
            {
                return;
            }

            LWUIObject objectUI = m_mapWindows[strWindowIn].FindUIObject(strObjectIn);
            if (objectUI != null)
            {
                objectUI.Hide();
            }
        }

        public static void SetActiveWindowByName(string strNameIn)
        {
            if (m_mapWindows.ContainsKey(strNameIn) == false)
            {
                // An unknown name clears the active window, so Update and Draw stop and
                // ShouldMainGameBeDisplayed returns true.
                m_activeWindow = null;
                return;
            }

            LWBasicWindow newWindow = m_mapWindows[strNameIn];
            // Guards against a null window stored under this name.
            if (newWindow != null)
            {
                m_activeWindow = newWindow;
                m_activeWindow.Unhide();
            }

            // Music is started on each switch to a window that shows the main game, and only when
            // the scene has a non-empty music name.
            if (ShouldMainGameBeDisplayed() == true &&
                m_mainGameScene != null &&
                m_mainGameScene.Music != "")
            {
                LWSoundsystem.PlayMusic(m_mainGameScene.Music);
            }
        }

        public static string GetActiveWindowName()
        {
            if (m_activeWindow == null)
            {
                // An empty string means no window is active.
                return "";
            }
            return m_activeWindow.ScreenName;
        }

        public static LWBasicWindow GetActiveWindow()
        {
            if (m_activeWindow == null)
            {
                return null;
            }
            return m_activeWindow;
        }

        public static bool ShouldMainGameBeDisplayed()
        {
            if (m_activeWindow == null)
            {
                // With no active window, the main game counts as displayed.
                return true;
            }
            return m_activeWindow.ShouldDisplayMainGame;
        }

        public static void Update(GameTime gameTimeIn, ContentManager contentIn)
        {
            if (m_activeWindow == null)
            {
                return;
            }
            m_activeWindow.Update(gameTimeIn, contentIn);
        }

        public static void Draw(GameTime gameTimeIn, SpriteBatch spriteBatchIn)
        {
            if (m_activeWindow == null)
            {
                return;
            }
            m_activeWindow.Draw(gameTimeIn, spriteBatchIn);
        }
    }
}
