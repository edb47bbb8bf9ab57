/*
 * Runs an intro slideshow of six newspaper pages that slide in, one per A button or Space press,
 * from off-screen at x 1300 to x 70, and then starts a level. Unhide(string) stores the level
 * name, starts music, snaps every page back to the start and sends only the first page in.
 * HandleInput advances m_intCurNewspaperIndex, sends the next page in and changes the music on the
 * fifth. Pressing past the last page, or pressing Start or Escape at any time, makes "MainHUD" the
 * active window and loads the stored level into the main game scene.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using DraroNix;
using Microsoft.Xna.Framework.Content;

namespace DraroNixSandbox
{
    public class ES7_IntroWnd : LWBasicWindow
    {
        private const int NEWSPAPER_STARTING_X = 1300;
        private const int NEWSPAPER_STARTING_Y = 0;
        private const int NEWSPAPER_END_X = 70;
        private const int NEWSPAPER_END_Y = 0;

        private LWUIObject                      m_uiobjABtn;
        /// <summary>
        /// Holds the pages in the order they are shown; index 0 is the first to slide in.
        /// </summary>
        private List<LWUIObject>                m_auiobjNewspaperPages;
        /// <summary>
        /// Index of the page most recently sent towards the end position; Unhide(string) resets it
        /// to 0.
        /// </summary>
        private int                             m_intCurNewspaperIndex;
        private string m_strFirstLevel;
        public string FirstLevel { get { return m_strFirstLevel; } set { m_strFirstLevel = value; } }

        public ES7_IntroWnd(Game gameParentIn) : base(gameParentIn)
        {
            this.BGColor = Color.Black;
            this.ScreenName = "IntroWnd";

            m_auiobjNewspaperPages = new List<LWUIObject>();
            LWUIObject newspaper;
            // All six pages are built the same way and differ only in name and texture. Each
            // starts at the off-screen position with an acceleration of 10 towards whatever target
            // it is given later.
            newspaper = NewUIObject("Newspaper_P1", NEWSPAPER_STARTING_X, NEWSPAPER_STARTING_Y, "");
            newspaper.LoadContent(LWFileManager.ContentManager, "ES7_Intro_1");
            newspaper.SetScale(3);
            newspaper.AccelerationTowardsTarget = 10;
            m_auiobjNewspaperPages.Add(newspaper);

            newspaper = NewUIObject("Newspaper_P2", NEWSPAPER_STARTING_X, NEWSPAPER_STARTING_Y, "");
            newspaper.LoadContent(LWFileManager.ContentManager, "ES7_Intro_2");
            newspaper.SetScale(3);
            newspaper.AccelerationTowardsTarget = 10;
            m_auiobjNewspaperPages.Add(newspaper);

            newspaper = NewUIObject("Newspaper_P3", NEWSPAPER_STARTING_X, NEWSPAPER_STARTING_Y, "");
            newspaper.LoadContent(LWFileManager.ContentManager, "ES7_Intro_3");
            newspaper.SetScale(3);
            newspaper.AccelerationTowardsTarget = 10;
            m_auiobjNewspaperPages.Add(newspaper);

            newspaper = NewUIObject("Newspaper_P4", NEWSPAPER_STARTING_X, NEWSPAPER_STARTING_Y, "");
            newspaper.LoadContent(LWFileManager.ContentManager, "ES7_Intro_4");
            newspaper.SetScale(3);
            newspaper.AccelerationTowardsTarget = 10;
            m_auiobjNewspaperPages.Add(newspaper);

            newspaper = NewUIObject("Newspaper_P5", NEWSPAPER_STARTING_X, NEWSPAPER_STARTING_Y, "");
            newspaper.LoadContent(LWFileManager.ContentManager, "ES7_Intro_5");
            newspaper.SetScale(3);
            newspaper.AccelerationTowardsTarget = 10;
            m_auiobjNewspaperPages.Add(newspaper);

            newspaper = NewUIObject("Newspaper_P6", NEWSPAPER_STARTING_X, NEWSPAPER_STARTING_Y, "");
            newspaper.LoadContent(LWFileManager.ContentManager, "ES7_Intro_6");
            newspaper.SetScale(3);
            newspaper.AccelerationTowardsTarget = 10;
            m_auiobjNewspaperPages.Add(newspaper);

            m_uiobjABtn = NewUIObject("AButton", 200, 650, "ES7_UI_AButton_Large");
            m_uiobjABtn.Text = "Next";
            m_uiobjABtn.TextHasOutline = true;
            m_uiobjABtn.TextShadowColor = Color.Gray;
            m_uiobjABtn.TextPosition = new Vector2(50, 0);

            // The skip prompt is kept only as a local because nothing touches it after
            // construction. The Next prompt, by contrast, bounces on each page turn.
            LWUIObject uiobjStartBtn = NewUIObject("StartButton", 800, 650, "ES7_UI_StartButton_Small");
            uiobjStartBtn.Text = "Skip";
            uiobjStartBtn.TextHasOutline = true;
            uiobjStartBtn.TextShadowColor = Color.Gray;
            uiobjStartBtn.TextPosition = new Vector2(50, 0);
        }

        /// <summary>
        /// This is an overload, not an override, so the level name reaches m_strNextLevel only when
        /// this form is called. Both exit paths in HandleInput load that name.
        /// </summary>
        public void Unhide(string strNextLevel)
        {
            base.Unhide();

            m_strNextLevel = strNextLevel;
            LWSoundsystem.PlayMusic("ES7_OneDayInTheNorthPole");
            // Both the target and the current position are reset. This makes pages left at x 70 by
            // an earlier showing start off-screen again instead of staying in place.
            for (int i = 0; i < m_auiobjNewspaperPages.Count(); i++)
            {
                m_auiobjNewspaperPages[i].SetTargetPosX(NEWSPAPER_STARTING_X);
                m_auiobjNewspaperPages[i].SetTargetPosY(NEWSPAPER_STARTING_Y);
                m_auiobjNewspaperPages[i].SetPosition(NEWSPAPER_STARTING_X, NEWSPAPER_STARTING_Y);
            }
            // Only page 0 gets the end target here. The constructor always adds six pages, so
            // index 0 exists.
            m_auiobjNewspaperPages[0].SetTargetPosX(NEWSPAPER_END_X);
            m_auiobjNewspaperPages[0].SetTargetPosY(NEWSPAPER_END_Y);
            

            m_intCurNewspaperIndex = 0;
        }

        public override void HandleInput(GameTime gameTimeIn)
        {
            base.HandleInput(gameTimeIn);

            if (LWInputHandler.WasButtonPressed((PlayerIndex)LWGameplaySession.LeadPlayerIndex, Buttons.A) ||
                LWInputHandler.WasKeyPressed(Keys.Space))
            {
                // The index is raised before the bounds check. With six pages, presses one to five
                // bring in pages 1 to 5. The sixth press gives index 6, which fails the check and
                // leaves the window.
                m_intCurNewspaperIndex++;
                if (m_auiobjNewspaperPages.Count() > m_intCurNewspaperIndex)
                {
                    // Index 4 is the fifth page, where the music changes.
                    if (m_intCurNewspaperIndex == 4)
                    {
                        LWSoundsystem.PlayMusic("ES7_The11thHour");
                    }

                    m_auiobjNewspaperPages[m_intCurNewspaperIndex].SetTargetPosX(NEWSPAPER_END_X);
                    m_auiobjNewspaperPages[m_intCurNewspaperIndex].SetTargetPosY(NEWSPAPER_END_Y);

                    m_uiobjABtn.ApplyAnimationEffect_BounceBack(0, 3);
                }
                else
                {
                    LWUIManager.SetActiveWindowByName("MainHUD");
                    LWUIManager.MainGameScene.LoadScene(m_strNextLevel);
                }
            }
            // Skip is checked separately from Next, so it leaves from any page.
            if (LWInputHandler.WasButtonPressed((PlayerIndex)LWGameplaySession.LeadPlayerIndex, Buttons.Start) ||
                LWInputHandler.WasKeyPressed(Keys.Escape))
            {
                LWUIManager.SetActiveWindowByName("MainHUD");
                LWUIManager.MainGameScene.LoadScene(m_strNextLevel);
            }
        }

        public override void Update(GameTime gameTimeIn, ContentManager contentIn)
        {
            base.Update(gameTimeIn, contentIn);
        }
    }
}
