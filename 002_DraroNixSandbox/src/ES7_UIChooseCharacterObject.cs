using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using DraroNix;

namespace DraroNixSandbox
{
    /// <summary>
    /// A UI Object that allows players to select a character before they start playing.
    /// </summary>
    public class ES7_UIChooseCharacterObject : LWUIObject
    {
        private LWUIObject m_uiobjScrollBG;     // Image of a scroll showing the available character choices

        // For Unjoined players
        private LWUIObject m_uiobjAButtonImg;   // Image shown instructing players to press A to join

        // For Joined players
        private LWUIObject m_uiobjPlayerIndexImage;     // The Image for the numeral of the player
        private LWUIObject m_uiobjCharacterPortrait;    // The Portrait of the character the player is currently browsing
        private LWUIObject m_uiobjReadyAButtonImage;    // An Image stating that they're ready to play

        // For Ready players
        private LWUIObject m_uiobjReadyToPlayText;      // An Image stating that the player is ready to play

        private int m_intPlayerIndex;
        private LWPlayer m_Player;

        private LWObjectTemplate m_templateCurrentCharacter;    // The current character pointed to by the Portrait

        /// <summary>
        /// Always holds one of the three CHOOSECHARWND_MODE_* strings. The string == comparisons
        /// compare values.
        /// </summary>
        private string m_strScreenMode;

        public static string CHOOSECHARWND_MODE_PLAYER_NOT_JOINED = "NotJoined";        // Player hasn't played
        public static string CHOOSECHARWND_MODE_PLAYER_JOINED = "Joined";               // Player pressed A and is browsing characters
        public static string CHOOSECHARWND_MODE_PLAYER_READY_TO_PLAY = "Ready";         // Player selected a character and is ready to begin

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentGameSceneIn">the LWGameScene parent of this object</param>
        /// <param name="strInternalNameIn">the label used to identify this object</param>
        /// <param name="intPlayerIndexIn">the player index this object is connectd to</param>
        public ES7_UIChooseCharacterObject(LWGameScene parentGameSceneIn, string strInternalNameIn, int intPlayerIndexIn)
            : base(parentGameSceneIn, strInternalNameIn)
        {
            m_intPlayerIndex = intPlayerIndexIn;

            // The player is looked up once here. Every later state change writes to this same
            // LWPlayer.
            m_Player = LWGameplaySession.GetPlayer(m_intPlayerIndex);

            m_uiobjScrollBG = new LWUIObject(null, "ScrollBG");
            m_uiobjScrollBG.SetObjectTemplate("ES7_UI_ChoosePlayerScrollBG");
            m_uiobjScrollBG.SetCurrentAnimation("RolledUp");
            this.AddChildObject(m_uiobjScrollBG);

            m_uiobjAButtonImg = new LWUIObject(null, "PressAToJoinImage");
            // A fixed 16x16 cell of the ES7_UI_01 sheet.
            m_uiobjAButtonImg.DrawSourceRectangleOverride = new Rectangle(112, 0, 16, 16);
            m_uiobjAButtonImg.LoadContent(LWFileManager.ContentManager, "ES7_UI_01");
            m_uiobjAButtonImg.SetPosition(120.0f, 225.0f);
            m_uiobjAButtonImg.SetScale(3.0f);
            m_uiobjAButtonImg.Text = "Press to Play!";
            m_uiobjAButtonImg.TextColor = Color.White;
            m_uiobjAButtonImg.TextPosition = new Vector2(-60.0f, 40.0f);
            this.AddChildObject(m_uiobjAButtonImg);

            m_uiobjPlayerIndexImage = new LWUIObject(null, "PlayerIndexImage");
            // Each player index picks its own 48x32 numeral cell on the row at y 416. Index 2
            // starts at x 96.
            m_uiobjPlayerIndexImage.DrawSourceRectangleOverride = new Rectangle(m_intPlayerIndex * 48, 416, 48, 32);
            m_uiobjPlayerIndexImage.LoadContent(LWFileManager.ContentManager, "ES7_UI_01");
            m_uiobjPlayerIndexImage.SetPosition(45.0f, 50.0f);
            m_uiobjPlayerIndexImage.SetScale(3.0f);
            this.AddChildObject(m_uiobjPlayerIndexImage);

            m_uiobjCharacterPortrait = new LWUIObject(null, "CharacterPortraitImage");
            m_uiobjCharacterPortrait.SetPosition(0.0f, 80.0f);
            m_uiobjCharacterPortrait.SetScale(3.0f);
            this.AddChildObject(m_uiobjCharacterPortrait);

            m_uiobjReadyAButtonImage = new LWUIObject(null, "ReadyAButton", "ES7_UI_AButton_Small");
            m_uiobjReadyAButtonImage.SetPosition(76.0f, 420.0f);
            m_uiobjReadyAButtonImage.Text = "Ready?";
            m_uiobjReadyAButtonImage.TextColor = new Color(145, 63, 42);
            m_uiobjReadyAButtonImage.TextPosition = new Vector2(30.0f, 0.0f);
            this.AddChildObject(m_uiobjReadyAButtonImage);

            m_uiobjReadyToPlayText = new LWUIObject(null, "ReadyToPlayText");
            m_uiobjReadyToPlayText.Text = "READY!!!";
            m_uiobjReadyToPlayText.TextPosition = new Vector2(76.0f, 480.0f);
            m_uiobjReadyToPlayText.TextColor = new Color(42, 230, 37);
            m_uiobjReadyToPlayText.TextHasShadow = true;
            m_uiobjReadyToPlayText.TextShadowColor = new Color(11, 65, 10);
            this.AddChildObject(m_uiobjReadyToPlayText);

            this.SetMode(CHOOSECHARWND_MODE_PLAYER_NOT_JOINED);
        }

        /// <summary>
        /// Resets this object's settings in preparation for a new gameplay session to begin.
        /// This will not put the player in the unjoined mode.
        /// </summary>
        public void ResetForNewGame()
        {
            // NotJoined stays as it is and Ready drops back to Joined. Joined is left unchanged,
            // so the chosen character is kept.
            if (m_strScreenMode == CHOOSECHARWND_MODE_PLAYER_NOT_JOINED)
            {
                return;
            }
            else if (m_strScreenMode == CHOOSECHARWND_MODE_PLAYER_READY_TO_PLAY)
            {
                this.SetMode(CHOOSECHARWND_MODE_PLAYER_JOINED);
            }
        }

        /// <summary>
        /// Sets the mode the object is in and sets it for its children as well.
        /// </summary>
        /// <param name="strModeIn"></param>
        public void SetMode(string strModeIn)
        {
            // Each mode sets IsReadyToPlay itself, so the player's flag always follows the mode
            // shown.
            m_strScreenMode = strModeIn;

            if (strModeIn == CHOOSECHARWND_MODE_PLAYER_NOT_JOINED)
            {
                m_Player.IsReadyToPlay = false;
                m_uiobjScrollBG.SetCurrentAnimation("RolledUp");
                m_uiobjAButtonImg.Unhide();
                m_uiobjPlayerIndexImage.Hide();
                m_uiobjCharacterPortrait.Hide();
                m_uiobjReadyAButtonImage.Hide();
                m_uiobjReadyToPlayText.Hide();
            }
            else if (strModeIn == CHOOSECHARWND_MODE_PLAYER_JOINED)
            {
                m_Player.IsReadyToPlay = false;
                m_uiobjScrollBG.SetCurrentAnimation("Idle");
                m_uiobjAButtonImg.Hide();
                m_uiobjPlayerIndexImage.Unhide();
                m_uiobjCharacterPortrait.Unhide();
                m_uiobjReadyAButtonImage.Unhide();
                m_uiobjReadyToPlayText.Hide();
                // Entering Joined or Ready reloads the portrait. The browse handlers call SetMode
                // again just to show a newly selected character.
                this.FillDataFromCharacterTemplate();
            }
            else if (strModeIn == CHOOSECHARWND_MODE_PLAYER_READY_TO_PLAY)
            {
                m_Player.IsReadyToPlay = true;
                m_uiobjScrollBG.SetCurrentAnimation("Idle");
                m_uiobjAButtonImg.Hide();
                m_uiobjPlayerIndexImage.Unhide();
                m_uiobjCharacterPortrait.Unhide();
                m_uiobjReadyAButtonImage.Hide();
                m_uiobjReadyToPlayText.Unhide();
                this.FillDataFromCharacterTemplate();
            }
        }

        /// <summary>
        /// Every frame updates data and checks for inputs.
        /// </summary>
        /// <param name="GameTimeIn"></param>
        public override void UpdateObject(GameTime GameTimeIn)
        {
            base.UpdateObject(GameTimeIn);

            // Moves this object from the Unjoined mode to the Joined mode if the player presses any input key
            if (m_Player.InputType != LWDefs.INPUT_TYPE.INVALID)
            {
                if (m_strScreenMode == CHOOSECHARWND_MODE_PLAYER_NOT_JOINED)
                {
                    this.SetMode(CHOOSECHARWND_MODE_PLAYER_JOINED);
                }
            }

            // Don't continue playing unless a player has been assigned to this object
            if (m_Player.InputType == LWDefs.INPUT_TYPE.INVALID)
            {
                return;
            }

            // Handle KbM or Controller input
            if (m_Player.InputType == LWDefs.INPUT_TYPE.KEYBOARD)
            {
                this.HandleKeyboardInput();
            }
            else if (m_Player.InputType <= LWDefs.INPUT_TYPE.CONTROLLER_4)
            {
                this.HandleControllerInput();
            }
        }

        /// <summary>
        /// Fills the data in this object with that from the currently displayed character.
        /// </summary>
        private void FillDataFromCharacterTemplate()
        {
            // If the lookup returns null, the portrait keeps its old contents. Left and right then
            // do nothing, since they need the current InternalName.
            m_templateCurrentCharacter = LWObjectTemplateLibrary.FindTemplate(m_Player.SelectedCharacterToPlayAs);

            if (m_templateCurrentCharacter != null)
            {
                m_uiobjCharacterPortrait.SetObjectTemplate(m_templateCurrentCharacter.GetGeneralData("[ObjectPortrait]"));
                m_uiobjCharacterPortrait.Text = m_templateCurrentCharacter.GetGeneralData("[DisplayName]");
                m_uiobjCharacterPortrait.TextPosition = new Vector2(50.0f, 284.0f);
                m_uiobjCharacterPortrait.TextColor = new Color(145, 63, 42);
            }
        }

        /// <summary>
        /// Handles Controller input.
        /// </summary>
        private void HandleControllerInput()
        {
            // B or Back steps back one mode at a time: Ready to Joined, then Joined to NotJoined.
            if (LWInputHandler.WasButtonPressed((PlayerIndex)m_Player.InputType, Buttons.B) ||
                LWInputHandler.WasButtonPressed((PlayerIndex)m_Player.InputType, Buttons.Back))
            {
                if (m_strScreenMode == CHOOSECHARWND_MODE_PLAYER_READY_TO_PLAY)
                {
                    this.SetMode(CHOOSECHARWND_MODE_PLAYER_JOINED);
                    m_Player.IsReadyToPlay = false;
                }
                else if (m_strScreenMode == CHOOSECHARWND_MODE_PLAYER_JOINED)
                {
                    this.SetMode(CHOOSECHARWND_MODE_PLAYER_NOT_JOINED);
                    m_Player.IsReadyToPlay = false;

                    // InputType is compared with LeadPlayerIndex as an int, so the lead index is
                    // stored in the same numbering.
                    if ((int)m_Player.InputType == LWGameplaySession.LeadPlayerIndex)
                    {
                        // When the lead player backs out, the whole screen closes to the main
                        // menu.
                        LWUIManager.SetActiveWindowByName("MainMenuWnd");
                    }
                    else
                    {
                        // Clearing InputType stops UpdateObject from rejoining this player on the
                        // next frame.
                        m_Player.InputType = LWDefs.INPUT_TYPE.INVALID;
                    }
                }
            }

            // All other control checks can be skipped if player is ready
            if (m_Player.IsReadyToPlay)
            {
                return;
            }

            if (m_Player.InputType <= LWDefs.INPUT_TYPE.CONTROLLER_4)
            {
                if (LWInputHandler.WasButtonPressed((PlayerIndex)m_Player.InputType, Buttons.LeftThumbstickRight) ||
                    LWInputHandler.WasButtonPressed((PlayerIndex)m_Player.InputType, Buttons.DPadRight))
                {
                    if (m_templateCurrentCharacter != null)
                    {
                        // The selection is chosen relative to the template currently shown.
                        m_Player.SelectedCharacterToPlayAs = LWPlayer.GetNextAvailableCharactersToPlayAs(m_templateCurrentCharacter.InternalName);
                        this.SetMode(CHOOSECHARWND_MODE_PLAYER_JOINED);
                        m_uiobjCharacterPortrait.ApplyAnimationEffect_BounceBack(3.0f, 0.0f);
                    }
                }
            }

            if (m_Player.InputType <= LWDefs.INPUT_TYPE.CONTROLLER_4)
            {
                if (LWInputHandler.WasButtonPressed((PlayerIndex)m_Player.InputType, Buttons.LeftThumbstickLeft) ||
                    LWInputHandler.WasButtonPressed((PlayerIndex)m_Player.InputType, Buttons.DPadLeft))
                {
                    if (m_templateCurrentCharacter != null)
                    {
                        m_Player.SelectedCharacterToPlayAs = LWPlayer.GetPrevAvailableCharactersToPlayAs(m_templateCurrentCharacter.InternalName);
                        this.SetMode(CHOOSECHARWND_MODE_PLAYER_JOINED);
                        m_uiobjCharacterPortrait.ApplyAnimationEffect_BounceBack(-3.0f, 0.0f);
                    }
                }
            }

            // A or Start only promotes from Joined. A Ready player pressing it again changes
            // nothing.
            if (LWInputHandler.WasButtonPressed((PlayerIndex)m_Player.InputType, Buttons.A) ||
                LWInputHandler.WasButtonPressed((PlayerIndex)m_Player.InputType, Buttons.Start))
            {
                if (m_strScreenMode == CHOOSECHARWND_MODE_PLAYER_JOINED)
                {
                    this.SetMode(CHOOSECHARWND_MODE_PLAYER_READY_TO_PLAY);
                }
            }
        }

        /// <summary>
        /// Handles Kb/M input.
        /// </summary>
        private void HandleKeyboardInput()
        {
            if (LWInputHandler.WasKeyPressed(Keys.Right))
            {
                if (m_templateCurrentCharacter != null)
                {
                    m_Player.SelectedCharacterToPlayAs = LWPlayer.GetNextAvailableCharactersToPlayAs(m_templateCurrentCharacter.InternalName);
                    this.SetMode(CHOOSECHARWND_MODE_PLAYER_JOINED);
                    m_uiobjCharacterPortrait.ApplyAnimationEffect_BounceBack(3.0f, 0.0f);
                }
            }
            else if (LWInputHandler.WasKeyPressed(Keys.Left))
            {
                if (m_templateCurrentCharacter != null)
                {
                    m_Player.SelectedCharacterToPlayAs = LWPlayer.GetPrevAvailableCharactersToPlayAs(m_templateCurrentCharacter.InternalName);
                    this.SetMode(CHOOSECHARWND_MODE_PLAYER_JOINED);
                    m_uiobjCharacterPortrait.ApplyAnimationEffect_BounceBack(-3.0f, 0.0f);
                }
            }

            if (LWInputHandler.WasKeyPressed(Keys.Space) ||
                LWInputHandler.WasKeyPressed(Keys.Enter))
            {
                if (m_strScreenMode == CHOOSECHARWND_MODE_PLAYER_JOINED)
                {
                    this.SetMode(CHOOSECHARWND_MODE_PLAYER_READY_TO_PLAY);
                }
            }
        }
    }
}
