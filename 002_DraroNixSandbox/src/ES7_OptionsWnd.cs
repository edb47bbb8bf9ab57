/*
 * Runs an options menu drawn over the main game with four vertically stacked buttons: music, sound
 * effects, player arrows and a return to the main menu. A cursor object is attached to the same
 * background and moves between button positions whenever the selection changes. HandleInput reads
 * the lead player's pad and the keyboard each frame. Up and down cycle the selection with
 * wraparound, B returns to the main menu, and confirm toggles the selected setting and rewrites
 * its label from the new state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DraroNix;

namespace DraroNixSandbox
{
    /// <summary>
    /// ES7_OptionsWnd
    /// - Options Screen for toggling audio and player arrows.
    /// </summary>
    public class ES7_OptionsWnd : LWBasicWindow
    {
        /// <summary>
        /// Background scroll; every button and the cursor are attached to it.
        /// </summary>
        LWUIObject m_uiobjBGScroll;
        LWUIObject m_uiobjCursor;
        LWUIObject m_uiobjMusicBtn;
        LWUIObject m_uiobjSoundFXBtn;
        LWUIObject m_uiobjPlayerHUDsBtn;
        LWUIObject m_uiobjMenuBtn;
        /// <summary>
        /// Currently selected button, compared by reference in HandleInput to decide the next
        /// selection and which action to run.
        /// </summary>
        LWUIObject m_uiobjSelected;

        /// <summary>
        /// The standard constructor.
        /// </summary>
        /// <param name="gameParentIn">A handle to the Game instance that this manager will reside</param>
        public ES7_OptionsWnd(Game gameParentIn)
            : base(gameParentIn)
        {
            ScreenName = "OptionsWnd";

            ShouldDisplayMainGame = true;

            m_uiobjBGScroll = NewUIObject("BG", 300, 20, "ES7_UI_OptionsScrollBG");

            // Buttons share X 75 and are spaced 120 apart from Y 120, giving Y 120, 240, 360 and
            // 480.
            int btn_X = 75;
            int y_start = 120;
            int y_white_space = 120;

            // Music Btn
            m_uiobjMusicBtn = NewUIObject("MusicBtn", btn_X, y_start, "ES7_Button1_Border");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjMusicBtn);
            // Labels start with ON text and change only after a toggle, when HandleInput sets them
            // from the returned state.
            m_uiobjMusicBtn.Text = "Music - ON";
            m_uiobjMusicBtn.TextPosition = new Vector2(
                20, 20);
            // Every button uses the same text colour and the same light shadow colour, with an
            // outline.
            m_uiobjMusicBtn.TextColor =
                new Color(
                        (145),
                        (62),
                        (41)
                    );
            m_uiobjMusicBtn.TextShadowColor =
                new Color(
                        (255),
                        (255),
                        (238)
                    );
            m_uiobjMusicBtn.TextHasOutline = true;

            // SoundFX Btn
            m_uiobjSoundFXBtn = NewUIObject("SoundFXBtn", btn_X, y_start + y_white_space, "ES7_Button1_Border");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjSoundFXBtn);
            m_uiobjSoundFXBtn.Text = "SoundFX - ON";
            m_uiobjSoundFXBtn.TextPosition = new Vector2(
                20, 20);
            m_uiobjSoundFXBtn.TextColor =
                new Color(
                        (145),
                        (62),
                        (41)
                    );
            m_uiobjSoundFXBtn.TextShadowColor =
                new Color(
                        (255),
                        (255),
                        (238)
                    );
            m_uiobjSoundFXBtn.TextHasOutline = true;

            // Player Arrows Btn
            m_uiobjPlayerHUDsBtn = NewUIObject("PlayerHUDsBtn", btn_X, y_start + (y_white_space * 2), "ES7_Button1_Border");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjPlayerHUDsBtn);
            m_uiobjPlayerHUDsBtn.Text = "Player Arrows - ON";
            m_uiobjPlayerHUDsBtn.TextPosition = new Vector2(
                20, 20);
            m_uiobjPlayerHUDsBtn.TextColor =
                new Color(
                        (145),
                        (62),
                        (41)
                    );
            m_uiobjPlayerHUDsBtn.TextShadowColor =
                new Color(
                        (255),
                        (255),
                        (238)
                    );
            m_uiobjPlayerHUDsBtn.TextHasOutline = true;

            // Back to Menu Btn
            m_uiobjMenuBtn = NewUIObject("PlayerHUDsBtn", btn_X, y_start + (y_white_space * 3), "ES7_Button1_Border");
            m_uiobjBGScroll.AddAttachedObject(m_uiobjMenuBtn);
            m_uiobjMenuBtn.Text = "Back to Menu";
            m_uiobjMenuBtn.TextPosition = new Vector2(
                20, 20);
            m_uiobjMenuBtn.TextColor =
                new Color(
                        (145),
                        (62),
                        (41)
                    );
            m_uiobjMenuBtn.TextShadowColor =
                new Color(
                        (255),
                        (255),
                        (238)
                    );
            m_uiobjMenuBtn.TextHasOutline = true;

            // Cursor
            m_uiobjCursor = NewUIObject(
                "Cursor",
                 (int)m_uiobjMusicBtn.GetBasePostion().X,
                 (int)m_uiobjMusicBtn.GetBasePostion().Y,
                "ES7_Button1_Border_Selected");
            // Sets how strongly the cursor accelerates toward its target position when it moves to
            // a new button.
            m_uiobjCursor.AccelerationTowardsTarget = 4.0f;
            m_uiobjBGScroll.AddAttachedObject(m_uiobjCursor);

            // The initial selection has to agree with the cursor's starting position, or the
            // cursor would first sit on the wrong button.
            m_uiobjSelected = m_uiobjMusicBtn;
        }

        /// <summary>
        /// Moves the selection and the cursor target to the given button; selecting the already
        /// selected button does nothing.
        /// </summary>
        private void SetCursorSelection(LWUIObject uiobjIn)
        {
            if (m_uiobjSelected == uiobjIn)
            {
                return;
            }

            m_uiobjSelected = uiobjIn;
            // Snaps the cursor onto its current target before the new target is set, so an
            // unfinished move from a rapid earlier press does not carry over.
            m_uiobjCursor.SnapToTargetPosition();
            m_uiobjCursor.SetTargetPosX(uiobjIn.GetBasePostion().X);
            m_uiobjCursor.SetTargetPosY(uiobjIn.GetBasePostion().Y);
        }

        /// <summary>
        /// Handles input for this screen!
        /// </summary>
        /// <param name="gameTimeIn">Deltatime information</param>
        public override void HandleInput(GameTime gameTimeIn)
        {
            // All pad input comes from the lead player; other pads are ignored on this screen.
            PlayerIndex playerUsed = (PlayerIndex)LWGameplaySession.LeadPlayerIndex;

            // If Pressed B, go back to the Main Menu
            if (LWInputHandler.WasButtonPressed(playerUsed, Buttons.B))
            {
                // Switching windows does not end this call; the rest of the input checks still run
                // in the same frame.
                LWUIManager.SetActiveWindowByName("MainMenuWnd");
            }

            // If Moving The Cursor...
            if (LWInputHandler.WasAnyValidInputReceived_Down(playerUsed))
            {
                // Down cycles Music, SoundFX, Player Arrows, Menu and then wraps back to Music;
                // the sound plays before the move.
                LWSoundsystem.playSingleSound("Audio/ES7_SFX_MenuSelection_1");
                if (m_uiobjSelected == m_uiobjMusicBtn)
                {
                    SetCursorSelection(m_uiobjSoundFXBtn);
                }
                else if (m_uiobjSelected == m_uiobjSoundFXBtn)
                {
                    SetCursorSelection(m_uiobjPlayerHUDsBtn);
                }
                else if (m_uiobjSelected == m_uiobjPlayerHUDsBtn)
                {
                    SetCursorSelection(m_uiobjMenuBtn);
                }
                else if (m_uiobjSelected == m_uiobjMenuBtn)
                {
                    SetCursorSelection(m_uiobjMusicBtn);
                }
            }
            else if (LWInputHandler.WasAnyValidInputReceived_Up(playerUsed))
            {
                // Up walks the same order in reverse, e.g. from Music to Menu, and is checked only
                // when no down input arrived this frame.
                LWSoundsystem.playSingleSound("Audio/ES7_SFX_MenuSelection_1");
                if (m_uiobjSelected == m_uiobjMusicBtn)
                {
                    SetCursorSelection(m_uiobjMenuBtn);
                }
                else if (m_uiobjSelected == m_uiobjSoundFXBtn)
                {
                    SetCursorSelection(m_uiobjMusicBtn);
                }
                else if (m_uiobjSelected == m_uiobjPlayerHUDsBtn)
                {
                    SetCursorSelection(m_uiobjSoundFXBtn);
                }
                else if (m_uiobjSelected == m_uiobjMenuBtn)
                {
                    SetCursorSelection(m_uiobjPlayerHUDsBtn);
                }
            }

            //If Pressed START or A or ENTER or SPACE (Select the Button)...
            if (LWInputHandler.WasButtonPressed(playerUsed, Buttons.Start) ||
                LWInputHandler.WasButtonPressed(playerUsed, Buttons.A) ||
                LWInputHandler.WasKeyPressed(Keys.Enter) ||
                LWInputHandler.WasKeyPressed(Keys.Space))
            {
                // Start or A on the lead pad, or Enter or Space on the keyboard, confirm the
                // current selection.
                LWSoundsystem.playSingleSound("Audio/ES7_SFX_MenuSelection_2");
                if (m_uiobjSelected == m_uiobjMusicBtn)
                {
                    // ToggleMusic returns the new state; turning it on restarts the setup-screen
                    // song, and turning it off stops music.
                    bool bNewState = LWSoundsystem.ToggleMusic();
                    if (bNewState == true)
                    {
                        m_uiobjMusicBtn.Text = "Music - ON";
                        LWSoundsystem.PlayMusic("ES7_TheSetupScreenSong");
                    }
                    else
                    {
                        m_uiobjMusicBtn.Text = "Music - OFF";
                        LWSoundsystem.StopMusic();
                    }
                }
                else if (m_uiobjSelected == m_uiobjSoundFXBtn)
                {
                    // Only the label changes here; the sound system holds the effect state.
                    bool bNewState = LWSoundsystem.ToggleSoundFX();
                    if (bNewState == true)
                    {
                        m_uiobjSoundFXBtn.Text = "SoundFX - ON";
                    }
                    else
                    {
                        m_uiobjSoundFXBtn.Text = "SoundFX - OFF";
                    }
                }
                else if (m_uiobjSelected == m_uiobjPlayerHUDsBtn)
                {
                    // The returned flag sets the label; the setting itself lives in
                    // LWGameplaySession.
                    bool bNewState = LWGameplaySession.TogglePlayerArrows();
                    if (bNewState == true)
                    {
                        m_uiobjPlayerHUDsBtn.Text = "Player Arrows - ON";
                    }
                    else
                    {
                        m_uiobjPlayerHUDsBtn.Text = "Player Arrows - OFF";
                    }
                }
                else if (m_uiobjSelected == m_uiobjMenuBtn)
                {
                    // Same result as pressing B.
                    LWUIManager.SetActiveWindowByName("MainMenuWnd");
                }
            }
        }
    }
}
