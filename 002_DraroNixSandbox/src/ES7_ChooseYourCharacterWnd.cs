/*
 * Runs the character selection screen. Four character scrolls slide in from off screen, and a
 * difficulty panel shows the current setting. Each frame, input lets the lead player toggle
 * difficulty and lets controllers one to four claim player slots. Once the session reports every
 * player ready, the screen hands over to one of two windows. It goes to the intro window, unhidden
 * with a level chosen by mode and difficulty, unless a trial copy has picked a difficulty other
 * than 0, which goes to the trial window. The difficulty image and lock follow the session value
 * only after UpdateDifficultyDisplay runs, which happens on each toggle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using DraroNix;
using DraroNixSandbox; 

namespace DraroNixSandbox
{
    class ES7_ChooseYourCharacterWnd : LWBasicWindow
    {
        private ES7_UIChooseCharacterObject m_uiobjChooseChar_1;
        private ES7_UIChooseCharacterObject m_uiobjChooseChar_2;
        private ES7_UIChooseCharacterObject m_uiobjChooseChar_3;
        private ES7_UIChooseCharacterObject m_uiobjChooseChar_4;

        private LWUIObject m_uiobjDifficultyScroll;
        private LWUIObject m_uiobjDifficultyButton;
        private LWUIObject m_uiobjDifficultyImage;
        private LWUIObject m_uiobjDifficultyLock;

        private LWUIObject m_uiobjScreenTitleText;

        public ES7_ChooseYourCharacterWnd(Game gameParentIn) : base(gameParentIn)
        {
            ScreenName = "ChooseCharacterScreen";
            ShouldDisplayMainGame = true; 

            // Every scroll starts at x = -200, left of the visible area. Each target sits 250
            // units further right than the last (70, 320, 570, 820), and the velocity cap rises by
            // 10 per slot, so scrolls headed further have a higher top speed.
            m_uiobjChooseChar_1 = new ES7_UIChooseCharacterObject(null, "CharacterScroll1", 0);
            AddObject(m_uiobjChooseChar_1);
            m_uiobjChooseChar_1.SetPosition(-200, 90);
            m_uiobjChooseChar_1.TargetPosition = new Vector3(70, 90, 0);
            m_uiobjChooseChar_1.SetXVelocityMax(50); 

            m_uiobjChooseChar_2 = new ES7_UIChooseCharacterObject(null, "CharacterScroll2", 1);
            AddObject(m_uiobjChooseChar_2);
            m_uiobjChooseChar_2.SetPosition(-200, 90);
            m_uiobjChooseChar_2.TargetPosition = new Vector3(320, 90, 0);
            m_uiobjChooseChar_2.SetXVelocityMax(60); 

            m_uiobjChooseChar_3 = new ES7_UIChooseCharacterObject(null, "CharacterScroll3", 2);
            AddObject(m_uiobjChooseChar_3);
            m_uiobjChooseChar_3.SetPosition(-200, 90);
            m_uiobjChooseChar_3.TargetPosition = new Vector3(570, 90, 0);
            m_uiobjChooseChar_3.SetXVelocityMax(70); 

            m_uiobjChooseChar_4 = new ES7_UIChooseCharacterObject(null, "CharacterScroll4", 3);
            AddObject(m_uiobjChooseChar_4);
            m_uiobjChooseChar_4.SetPosition(-200, 90);
            m_uiobjChooseChar_4.TargetPosition = new Vector3(820, 90, 0);
            m_uiobjChooseChar_4.SetXVelocityMax(80); 

            // The button, image and lock are attached to the scroll rather than added to the
            // window on their own.
            m_uiobjDifficultyScroll = this.NewUIObject("DifficultyScroll", 140, 600, "ES7_UI_LongScroll_1_BG");
            m_uiobjDifficultyButton = this.NewUIObject("DifficultyButton", 132, 20, "ES7_UI_XButton_Large");
            m_uiobjDifficultyScroll.AddAttachedObject(m_uiobjDifficultyButton);
            m_uiobjDifficultyButton.Text = "Difficulty:";
            m_uiobjDifficultyButton.TextColor = new Color(145, 63, 42);
            m_uiobjDifficultyButton.TextPosition = new Vector2(60, 0);

            // Starts on the easy template, which matches difficulty 0 in UpdateDifficultyDisplay.
            m_uiobjDifficultyImage = this.NewUIObject("DifficultyImage", 430, 20, "ES7_UI_DIFF_EASY_TEXT");
            m_uiobjDifficultyScroll.AddAttachedObject(m_uiobjDifficultyImage);

            m_uiobjDifficultyLock = this.NewUIObject("DifficultyLock", 410, 40, "ES7_Icon_TrialModeLock");
            m_uiobjDifficultyLock.TextColor = new Color(223, 22, 41);
            m_uiobjDifficultyLock.TextHasOutline = true;
            m_uiobjDifficultyLock.TextShadowColor = Color.White;
            m_uiobjDifficultyLock.Text = "UNLOCK IN FULL GAME!";
            m_uiobjDifficultyLock.TextPosition = new Vector2(20, -60);
            // Hidden at start; only UpdateDifficultyDisplay shows it, for difficulty 1 or 2 in
            // trial mode.
            m_uiobjDifficultyLock.Hide();
            m_uiobjDifficultyScroll.AddAttachedObject(m_uiobjDifficultyLock);

            m_uiobjScreenTitleText = this.NewUIObject("ScreenTitle", 400, 50, "");
            m_uiobjScreenTitleText.SetScale(3);
            m_uiobjScreenTitleText.Text = "- CHOOSE YOUR CHARACTER -";
            m_uiobjScreenTitleText.TextHasOutline = true;
            m_uiobjScreenTitleText.TextShadowColor = new Color(63, 65, 155); 
        }

        /// <summary>
        /// Maps the session difficulty to an image template: 0 is easy, 1 medium and 2 hard.
        /// Difficulties 1 and 2 show the bouncing lock in trial mode, because the ready check in
        /// HandleInput sends a trial copy to the trial screen for any difficulty other than 0. Any
        /// other value leaves the image and lock as they were.
        /// </summary>
        private void UpdateDifficultyDisplay()
        {
            int difficulty = LWGameplaySession.GetDifficulty();

            if (difficulty == 0)
            {
                m_uiobjDifficultyImage.SetObjectTemplate("ES7_UI_DIFF_EASY_TEXT");
                m_uiobjDifficultyLock.Hide();
            }
            else if (difficulty == 1)
            {
                m_uiobjDifficultyImage.SetObjectTemplate("ES7_UI_DIFF_MEDIUM_TEXT");

                if (Guide.IsTrialMode)
                {
                    m_uiobjDifficultyLock.Unhide();
                    m_uiobjDifficultyLock.ApplyAnimationEffect_BounceBack(0, -2);
                }
                else
                {
                    m_uiobjDifficultyLock.Hide();
                }
            }
            else if (difficulty == 2)
            {
                m_uiobjDifficultyImage.SetObjectTemplate("ES7_UI_DIFF_HARD_TEXT");

                if (Guide.IsTrialMode)
                {
                    m_uiobjDifficultyLock.Unhide();
                    m_uiobjDifficultyLock.ApplyAnimationEffect_BounceBack(0, -2);
                }
                else
                {
                    m_uiobjDifficultyLock.Hide();
                }
            }
        }

        /// <summary>
        /// Each time the screen is shown, the four scrolls are reset. In VS mode the difficulty
        /// panel is hidden, matching HandleInput, which starts VS play on ES7_Level1_1 whatever the
        /// difficulty.
        /// </summary>
        public override void Unhide()
        {
            base.Unhide();
            m_uiobjChooseChar_1.ResetForNewGame();
            m_uiobjChooseChar_2.ResetForNewGame();
            m_uiobjChooseChar_3.ResetForNewGame();
            m_uiobjChooseChar_4.ResetForNewGame();

            if (LWGameplaySession.IsVSMode)
            {
                m_uiobjDifficultyButton.Hide();
                m_uiobjDifficultyImage.Hide();
                m_uiobjDifficultyScroll.Hide();
            }
            else
            {
                m_uiobjDifficultyButton.Unhide();
                m_uiobjDifficultyImage.Unhide();
                m_uiobjDifficultyScroll.Unhide();
            }
        }

        public override void HandleInput(GameTime gameTimeIn)
        {
            base.HandleInput(gameTimeIn);

            // Either the X key or the X button on the lead player's pad toggles difficulty. The
            // display is refreshed right after, so the image and lock match the new value.
            if (LWInputHandler.WasKeyPressed(Keys.X) ||
                LWInputHandler.WasButtonPressed((PlayerIndex)LWGameplaySession.LeadPlayerIndex, Buttons.X))
            {
                LWGameplaySession.ToggleDifficulty();
                UpdateDifficultyDisplay();
            }

            // The else-if chain lets at most one controller claim a slot per frame, checked from
            // controller one to four. If two press together, the lower-numbered one wins and the
            // other must press again. A controller is bound to the player of the same index only
            // while IsInputTypeOpen reports its input type free.
            if ((LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.A) ||
                LWInputHandler.WasButtonPressed(PlayerIndex.One, Buttons.Start)) &&
                LWGameplaySession.IsInputTypeOpen(LWDefs.INPUT_TYPE.CONTROLLER_1))
            {
                LWGameplaySession.GetPlayer(0).InputType = LWDefs.INPUT_TYPE.CONTROLLER_1;
            }
            else if ((LWInputHandler.WasButtonPressed(PlayerIndex.Two, Buttons.A) ||
                LWInputHandler.WasButtonPressed(PlayerIndex.Two, Buttons.Start)) &&
                LWGameplaySession.IsInputTypeOpen(LWDefs.INPUT_TYPE.CONTROLLER_2))
            {
                LWGameplaySession.GetPlayer(1).InputType = LWDefs.INPUT_TYPE.CONTROLLER_2;
            }
            else if ((LWInputHandler.WasButtonPressed(PlayerIndex.Three, Buttons.A) ||
                LWInputHandler.WasButtonPressed(PlayerIndex.Three, Buttons.Start)) &&
                LWGameplaySession.IsInputTypeOpen(LWDefs.INPUT_TYPE.CONTROLLER_3))
            {
                LWGameplaySession.GetPlayer(2).InputType = LWDefs.INPUT_TYPE.CONTROLLER_3;
            }
            else if ((LWInputHandler.WasButtonPressed(PlayerIndex.Four, Buttons.A) ||
                LWInputHandler.WasButtonPressed(PlayerIndex.Four, Buttons.Start)) &&
                LWGameplaySession.IsInputTypeOpen(LWDefs.INPUT_TYPE.CONTROLLER_4))
            {
                LWGameplaySession.GetPlayer(3).InputType = LWDefs.INPUT_TYPE.CONTROLLER_4;
            }

            // The trial check runs before the VS check, so a trial copy with a nonzero difficulty
            // goes to TrialWnd in VS mode too. Example: trial mode on difficulty 1 sets
            // gotoTrialScreen and activates TrialWnd, while a full copy on difficulty 1 unhides
            // IntroWnd with ES7_Level2_1.
            if (LWGameplaySession.AreAllPlayersReadyToPlay())
            {
                bool gotoTrialScreen = false;
                if (Guide.IsTrialMode)
                {
                    if (LWGameplaySession.GetDifficulty() != 0)
                        gotoTrialScreen = true; 
                }
                if (!gotoTrialScreen)
                {
                    ES7_IntroWnd introWnd = (ES7_IntroWnd)LWUIManager.FindWindowByName("IntroWnd");
                    if (introWnd != null)
                    {
                        if (LWGameplaySession.IsVSMode == true)
                        {
                            introWnd.Unhide("ES7_Level1_1");
                        }
                        else
                        {
                            // Difficulty 0 starts on ES7_Level1_1 and 1 on ES7_Level2_1; any other
                            // value falls to ES7_Level3_1.
                            if (LWGameplaySession.GetDifficulty() == 0)
                            {
                                introWnd.Unhide("ES7_Level1_1");
                            }
                            else if (LWGameplaySession.GetDifficulty() == 1)
                            {
                                introWnd.Unhide("ES7_Level2_1");
                            }
                            else
                            {
                                introWnd.Unhide("ES7_Level3_1");
                            }
                        }
                    }
                    // IntroWnd is activated even when the lookup returned null, in which case no
                    // level name was passed to it.
                    LWUIManager.SetActiveWindowByName("IntroWnd"); 
                }
                else
                {
                    LWUIManager.SetActiveWindowByName("TrialWnd");
                }
            }
        }
    }
}
