/*
 * Shows a six-page tutorial as full-screen images, one page at a time, over the main game. The
 * constructor builds every page hidden and reveals the first. HandleInput then pages right or left
 * on the lead player's input, wrapping at both ends, and switches to the main menu on B or Escape.
 */
using DraroNix;
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion
namespace DraroNixSandbox
{
    class ES7_TutorialWnd : LWBasicWindow
    {
        /// <summary>
        /// Pages in display order; only the page at m_intCurrentPage is revealed by this class's
        /// own code.
        /// </summary>
        List<LWUIObject>    m_uiobjPages;
        /// <summary>
        /// Index of the visible page, kept within 0 to Count-1 by the wrap checks in HandleInput.
        /// </summary>
        int                 m_intCurrentPage;

        public ES7_TutorialWnd(Game gameParentIn) : base(gameParentIn)
        {
            ScreenName = "TutorialWnd";

            ShouldDisplayMainGame = true;

            m_uiobjPages = new List<LWUIObject>();
            m_uiobjPages.Clear();

            AddPage("ES7_Tutorial_P1");
            AddPage("ES7_Tutorial_P2");
            AddPage("ES7_Tutorial_P3");
            AddPage("ES7_Tutorial_P4");
            AddPage("ES7_Tutorial_P5");
            AddPage("ES7_Tutorial_P6");

            m_intCurrentPage = 0;

            // This must follow the AddPage calls, because each page is hidden as it is created. It
            // also needs at least one page.
            m_uiobjPages[0].Unhide();
        }

        public void AddPage(string strTextureName)
        {
            // Each page is placed at 10,10, loads the named texture, is scaled by 3 and starts
            // hidden.
            LWUIObject uiobjTempPage = NewUIObject("", 10, 10, "");
            uiobjTempPage.TextureName = strTextureName;
            uiobjTempPage.LoadContent(LWFileManager.ContentManager, strTextureName);
            
            uiobjTempPage.SetScale(3);
            uiobjTempPage.Hide();
            m_uiobjPages.Add(uiobjTempPage);
        }

        public override void Unhide()
        {
            base.Unhide();
        }

        public override void HandleInput(GameTime gameTimeIn)
        {
            base.HandleInput(gameTimeIn);
            if (LWInputHandler.WasAnyValidInputReceived_Right((PlayerIndex)LWGameplaySession.LeadPlayerIndex))
            {
                m_uiobjPages[m_intCurrentPage].Hide();
                m_intCurrentPage++;

                // With six pages, moving right from index 5 gives 6, which wraps to 0.
                if (m_intCurrentPage >= m_uiobjPages.Count())
                {
                    m_intCurrentPage = 0;
                }

                m_uiobjPages[m_intCurrentPage].Unhide();
                m_uiobjPages[m_intCurrentPage].ApplyAnimationEffect_BounceBack(2, 0);
            }

            else if (LWInputHandler.WasAnyValidInputReceived_Left((PlayerIndex)LWGameplaySession.LeadPlayerIndex))
            {
                m_uiobjPages[m_intCurrentPage].Hide();
                m_intCurrentPage--;

                // Moving left from index 0 gives -1, which wraps to the last index, 5.
                if (m_intCurrentPage < 0)
                {
                    m_intCurrentPage = m_uiobjPages.Count() - 1;
                }

                m_uiobjPages[m_intCurrentPage].Unhide();
                m_uiobjPages[m_intCurrentPage].ApplyAnimationEffect_BounceBack(-2, 0);
            }

            // This check runs whether or not the page changed, so one frame can both turn a page
            // and leave. m_intCurrentPage is not reset on leaving.
            if (LWInputHandler.WasButtonPressed((PlayerIndex)LWGameplaySession.LeadPlayerIndex, Buttons.B) ||
                LWInputHandler.WasKeyPressed(Keys.Escape))
            {
                LWUIManager.SetActiveWindowByName("MainMenuWnd");
            }
        }
    }
}
