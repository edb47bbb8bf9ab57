/*
 * Builds the main menu screen: a scroll background holding a column of button borders, an icon and
 * label per option, a sliding cursor border, and a picture and caption that describe the current
 * choice. The constructor lays everything out and attaches it to the scroll. Unhide replays the
 * scroll's slide-in, starts the menu music and resets per-visit session state. HandleInput reads
 * the lead player and moves m_uiobjSelected through a wrapping cycle of Story, Tutorial, Options
 * and Exit via SetCursorSelection, which also swaps the picture and caption. On confirm it
 * switches to another window by name or ends the game.
 */
using DraroNix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace DraroNixSandbox
{
    public class ES7_MainMenuWnd : LWBasicWindow
    {
        /// <summary>
        /// Root element that every other menu element is attached to; Unhide animates its position.
        /// </summary>
        private LWUIObject m_uiobjBGScroll;

        /// <summary>
        /// Highlight border that glides toward the target position set in SetCursorSelection.
        /// </summary>
        private LWUIObject m_uiobjCursor;

        /// <summary>
        /// Picture shown beside the list; SetCursorSelection swaps its texture for each selection.
        /// </summary>
        private LWUIObject m_uiobjDrawingImage;
        private LWUIObject m_uiobjMainText;

        private LWUIObject m_uiobjStoryIcon;
        private LWUIObject m_uiobjStoryBG;

        private LWUIObject m_uiobjArenaIcon;
        private LWUIObject m_uiobjArenaBG;

        private LWUIObject m_uiobjTutorialIcon;
        private LWUIObject m_uiobjTutorialBG;

        private LWUIObject m_uiobjOptionsIcon;
        private LWUIObject m_uiobjOptionsBG;

        private LWUIObject m_uiobjExitIcon;
        private LWUIObject m_uiobjExitBG;

        /// <summary>
        /// The button border currently highlighted, compared by reference against the *BG fields to
        /// choose navigation, caption and confirm action. It starts as the Story border.
        /// </summary>
        private LWUIObject m_uiobjSelected;

        public ES7_MainMenuWnd(Game gameParentIn) :
                base(gameParentIn)
        {
            this.ScreenName = "MainMenuWnd";
            this.ShouldDisplayMainGame = true;

            // Place menu elements.
            m_uiobjBGScroll = NewUIObject("BG", 100,
                                          30,
                                          "ES7_UI_BigScrollBG");
            // Other options.
            int iMainOffset = 200;

            // Spacing between buttons, which puts Story at Y 200, Tutorial (and the hidden Arena)
            // at 290, Options at 380 and Exit at 470.
            int iOptionDistance = 90;

            m_uiobjStoryBG = NewUIObject("StoryBG",
                                          100,
                                          iMainOffset,
                                          "ES7_Button1_Border");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjStoryBG);

            m_uiobjArenaBG = NewUIObject("ArenaBG",
                                          100,
                                          iMainOffset + iOptionDistance,
                                          "ES7_Button1_Border");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjArenaBG);
            // Arena shares Tutorial's slot at Y 290 and starts hidden; the up/down cycle in
            // HandleInput never steps onto it.
            m_uiobjArenaBG.Hide();

            m_uiobjTutorialBG = NewUIObject("TutorialG",
                                          100,
                                          iMainOffset + iOptionDistance,
                                          "ES7_Button1_Border");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjTutorialBG);

            m_uiobjOptionsBG = NewUIObject("CreditsBG",
                                          100,
                                          iMainOffset + (iOptionDistance * 2),
                                          "ES7_Button1_Border");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjOptionsBG);

            m_uiobjExitBG = NewUIObject("ExitBG",
                                          100,
                                          iMainOffset + (iOptionDistance * 3),
                                          "ES7_Button1_Border");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjExitBG);

            // Cursor
            m_uiobjCursor = NewUIObject("Cursor",
                                         (int)m_uiobjStoryBG.GetBasePostion().X,
                                         (int)m_uiobjStoryBG.GetBasePostion().Y,
                                         "ES7_Button1_Border_Selected");
            // Rate at which the cursor approaches whatever target SetCursorSelection gives it.
            m_uiobjCursor.AccelerationTowardsTarget = 4.0f;
            m_uiobjBGScroll.AddAttachedObject(m_uiobjCursor);

            // Matches the cursor's starting position on the Story border, so the first Down press
            // moves to Tutorial.
            m_uiobjSelected = m_uiobjStoryBG;



            // Created with an empty name and texture, then given its first image explicitly; the
            // picture and caption below repeat the Story branch of SetCursorSelection, so the
            // initial display matches the initial selection.
            m_uiobjDrawingImage = NewUIObject("",
                                               520,
                                               150,
                                               "");

            m_uiobjDrawingImage.LoadContent(LWFileManager.ContentManager, "ES7_Play_Drawing");

            m_uiobjDrawingImage.SetScale(3.0f);

            m_uiobjBGScroll.AddAttachedObject(m_uiobjDrawingImage);


            m_uiobjMainText = NewUIObject("",
                                               500,
                                               420,
                                               "");

            m_uiobjMainText.Text            = "Christmas needs saving,\n and only you can help!\nWrap toys, collect gifts,\nand save the day!";
            m_uiobjMainText.SetScale(3.0f);
            m_uiobjMainText.TextColor       = new Color(145, 62, 41);

            m_uiobjBGScroll.AddAttachedObject(m_uiobjMainText);


            // Options
            //---

            m_uiobjStoryIcon = NewUIObject("StoryIcon",
                                           100,
                                           (int)m_uiobjStoryBG.GetBasePostion().Y,                                           
                                           "ES7_Icon_MainMenu_Story");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjStoryIcon);

            m_uiobjStoryIcon.Text           = "STORY";
            // Offsets the label 150 px right and 20 px down within the icon object; every option
            // repeats this offset and colour scheme.
            m_uiobjStoryIcon.TextPosition   = new Vector2(150.0f, 20.0f);
            m_uiobjStoryIcon.TextColor      = new Color(145, 62, 41);
            m_uiobjStoryIcon.TextShadowColor = new Color(255, 255, 238);
            m_uiobjStoryIcon.TextHasOutline = true;


            m_uiobjArenaIcon = NewUIObject("ArenaIcon",
                                           100,
                                           (int)m_uiobjArenaBG.GetBasePostion().Y,                                           
                                           "ES7_Icon_MainMenu_Arena");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjArenaIcon);

            m_uiobjArenaIcon.Text           = "ARENA";
            m_uiobjArenaIcon.TextPosition   = new Vector2(150.0f, 20.0f);
            m_uiobjArenaIcon.TextColor      = new Color(145, 62, 41);
            m_uiobjArenaIcon.TextShadowColor = new Color(255, 255, 238);
            m_uiobjArenaIcon.TextHasOutline = true;
            // Hidden together with its border, like the Arena border above.
            m_uiobjArenaIcon.Hide();


            m_uiobjTutorialIcon = NewUIObject("TutorialIcon",
                                           100,
                                           (int)m_uiobjTutorialBG.GetBasePostion().Y,                                           
                                           "ES7_Icon_MainMenu_Tutorial");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjTutorialIcon);

            m_uiobjTutorialIcon.Text           = "TUTORIAL";
            m_uiobjTutorialIcon.TextPosition   = new Vector2(150.0f, 20.0f);
            m_uiobjTutorialIcon.TextColor      = new Color(145, 62, 41);
            m_uiobjTutorialIcon.TextShadowColor = new Color(255, 255, 238);
            m_uiobjTutorialIcon.TextHasOutline = true;


            m_uiobjOptionsIcon = NewUIObject("CreditsIcon",
                                           100,
                                           (int)m_uiobjOptionsBG.GetBasePostion().Y,                                           
                                           "ES7_Icon_MainMenu_Credits");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjOptionsIcon);

            m_uiobjOptionsIcon.Text           = "OPTIONS";
            m_uiobjOptionsIcon.TextPosition   = new Vector2(150.0f, 20.0f);
            m_uiobjOptionsIcon.TextColor      = new Color(145, 62, 41);
            m_uiobjOptionsIcon.TextShadowColor = new Color(255, 255, 238);
            m_uiobjOptionsIcon.TextHasOutline = true;

            m_uiobjExitIcon = NewUIObject("ExitIcon",
                                           100,
                                           (int)m_uiobjExitBG.GetBasePostion().Y,                                           
                                           "ES7_Icon_MainMenu_Exit");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjExitIcon);

            m_uiobjExitIcon.Text           = "EXIT";
            m_uiobjExitIcon.TextPosition   = new Vector2(150.0f, 20.0f);
            m_uiobjExitIcon.TextColor      = new Color(145, 62, 41);
            m_uiobjExitIcon.TextShadowColor = new Color(255, 255, 238);
            m_uiobjExitIcon.TextHasOutline = true;

            // always do this last!

            LoadContent(LWFileManager.ContentManager);



        }

        //----------------------------------------------------------------------
        public override void Unhide()
        {
            base.Unhide();
            // Lifts the scroll 800 px from where it stands and targets (100, 30) with a downward
            // start velocity, so each visit it slides down into place; from a resting Y of 30 it
            // starts at -770.
            m_uiobjBGScroll.AdjustYPos(-800.0f);
            m_uiobjBGScroll.SetTargetPosY(30.0f);
            m_uiobjBGScroll.SetTargetPosX(100.0f);
            m_uiobjBGScroll.SetYVelocity(10.0f);
            m_uiobjBGScroll.AccelerationTowardsTarget = 5.0f;
            
            //start music

            LWSoundsystem.PlayMusic("ES7_TheSetupScreenSong");

            // reset these for each screen visit, probably only do this from here.
            LWGameplaySession.ClearRoulettePowerupList();
            // Clears the ready flag on all four player slots, so none carries it over from a
            // previous visit.
            LWGameplaySession.GetPlayer(0).IsReadyToPlay = false;
            LWGameplaySession.GetPlayer(1).IsReadyToPlay = false;
            LWGameplaySession.GetPlayer(2).IsReadyToPlay = false;
            LWGameplaySession.GetPlayer(3).IsReadyToPlay = false;
        }
        //----------------------------------------------------------------------
        private void SetCursorSelection(LWUIObject uiobjIn)
        {
            // Choosing the item that is already selected does nothing, so the same drawing is not
            // reloaded.
            if (m_uiobjSelected == uiobjIn)
                return;

            m_uiobjSelected = uiobjIn;
            // Snapping first finishes any slide still in progress at the old target; the new glide
            // therefore always starts from a button position rather than from mid-way.
            m_uiobjCursor.SnapToTargetPosition();
            m_uiobjCursor.SetTargetPosX(uiobjIn.GetBasePostion().X);
            m_uiobjCursor.SetTargetPosY(uiobjIn.GetBasePostion().Y);


            // Only the four cycle entries have a branch, so selecting the Arena border would leave
            // the previous picture and caption shown.
            if (m_uiobjSelected == m_uiobjStoryBG)
            {
                m_uiobjDrawingImage.LoadContent(LWFileManager.ContentManager, "ES7_Play_Drawing");
                m_uiobjMainText.Text            = "Christmas needs saving,\n and only you can help!\nWrap toys, collect gifts,\nand save the day!";
            }
            else if (m_uiobjSelected == m_uiobjTutorialBG)
            {
                m_uiobjDrawingImage.LoadContent(LWFileManager.ContentManager, "ES7_Tutorial_Drawing");
                m_uiobjMainText.Text            = "Tips, tricks, help,\n and info on how to be\nthe best elf you can be.";
            }
            else if (m_uiobjSelected == m_uiobjOptionsBG)
            {
                m_uiobjDrawingImage.LoadContent(LWFileManager.ContentManager, "ES7_Options_Drawing");
                m_uiobjMainText.Text            = "Music and SoundFX are\nhere for your tweaking\npleasure.";
            }
            else if (m_uiobjSelected == m_uiobjExitBG)
            {
                m_uiobjDrawingImage.LoadContent(LWFileManager.ContentManager, "ES7_Exit_Drawing");
                m_uiobjMainText.Text            = "You don't REALLY want\nto leave, do you?";
            }

        }
        //----------------------------------------------------------------------
        public override void HandleInput(GameTime gameTimeIn)
        {

            // Input Section
            //----------------------------------------------------------        

            // accept input from the lead player
            PlayerIndex inputIndex = (PlayerIndex)(LWGameplaySession.LeadPlayerIndex);


            // Arrow Input
            if (LWInputHandler.WasAnyValidInputReceived_Down(inputIndex))
            {
                // The click plays on every Down press. Down is tested before Up with else-if, so
                // Down wins when both arrive in one frame.
                LWSoundsystem.playSingleSound("Audio/ES7_SFX_MenuSelection_1");

                // Down steps Story, Tutorial, Options, Exit and wraps back to Story; from Arena no
                // branch matches and the selection stays put.
                if (m_uiobjSelected == m_uiobjStoryBG)
                    SetCursorSelection(m_uiobjTutorialBG);
                else if (m_uiobjSelected == m_uiobjTutorialBG)
                    SetCursorSelection(m_uiobjOptionsBG);
                else if (m_uiobjSelected == m_uiobjOptionsBG)
                    SetCursorSelection(m_uiobjExitBG);
                else if (m_uiobjSelected == m_uiobjExitBG)
                    SetCursorSelection(m_uiobjStoryBG);

            }
            else if (LWInputHandler.WasAnyValidInputReceived_Up(inputIndex))
            {

                LWSoundsystem.playSingleSound("Audio/ES7_SFX_MenuSelection_1");

                // Up is the reverse cycle, wrapping from Story to Exit.
                if (m_uiobjSelected == m_uiobjStoryBG)
                    SetCursorSelection(m_uiobjExitBG);
                else if (m_uiobjSelected == m_uiobjTutorialBG)
                    SetCursorSelection(m_uiobjStoryBG);
                else if (m_uiobjSelected == m_uiobjOptionsBG)
                    SetCursorSelection(m_uiobjTutorialBG);
                else if (m_uiobjSelected == m_uiobjExitBG)
                    SetCursorSelection(m_uiobjOptionsBG);


            }


            // Tested independently of the arrows, so a move and a confirm in the same frame act on
            // the newly selected item. The gamepad buttons are read for the lead player only,
            // while Enter and Space come from the keyboard whichever player presses them.
            if (LWInputHandler.WasButtonPressed(inputIndex, Buttons.Start) ||
                LWInputHandler.WasButtonPressed(inputIndex, Buttons.A) ||
                LWInputHandler.WasKeyPressed(Keys.Enter) ||
                LWInputHandler.WasKeyPressed(Keys.Space))
            {

                LWSoundsystem.playSingleSound("Audio/ES7_SFX_MenuSelection_2");

                if (m_uiobjSelected == m_uiobjStoryBG)
                {
                    LWUIManager.SetActiveWindowByName("ChooseCharacterScreen");
                    // Story and Arena open the same character screen and differ only in IsVSMode,
                    // which is false here and true for Arena.
                    LWGameplaySession.IsVSMode = false;
                }
                else if (m_uiobjSelected == m_uiobjArenaBG)
                {
                    LWUIManager.SetActiveWindowByName("ChooseCharacterScreen");
                    LWGameplaySession.IsVSMode = true;
                }
                else if (m_uiobjSelected == m_uiobjTutorialBG)
                    LWUIManager.SetActiveWindowByName("TutorialWnd");
                else if (m_uiobjSelected == m_uiobjOptionsBG)
                    LWUIManager.SetActiveWindowByName("OptionsWnd");
                else if (m_uiobjSelected == m_uiobjExitBG)
                {
                    // Ends the game through the parent Game passed to the constructor.
                    this.m_gameParent.Exit();
                }
            }




        }

    }
}
