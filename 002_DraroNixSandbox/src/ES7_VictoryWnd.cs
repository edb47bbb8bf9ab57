/*
 * Shows a black screen whose text object drops in from above, then leaves on any confirm by
 * calling the main game's ResetES7GameData. The constructor builds the text object off screen at y
 * -300. Each Unhide puts it back at -300 and aims it at (440, 200), so the drop-in plays again
 * whenever the window is shown. HandleInput treats Enter or Space on the keyboard, or A, B or
 * Start on any of four gamepads, as a confirm.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DraroNix;

namespace DraroNixSandbox
{
    // The window that comes up after the last level has been beaten; any confirm returns to the main menu
    public class ES7_VictoryWnd : LWBasicWindow
    {
        private LWUIObject m_uiobjVictoryText;

        public ES7_VictoryWnd(Game gameParentIn) : base(gameParentIn)
        {
            this.BGColor = Color.Black;
            this.ScreenName = "VictoryWnd";

            // The object starts at y -300, which is above the visible screen, and Unhide returns
            // it there each time.
            m_uiobjVictoryText = this.NewUIObject("VictoryText", 440, -300, "ES7_UI_VICTORY_TEXT");
            m_uiobjVictoryText.Text = "Christmas is saved!";
            m_uiobjVictoryText.TextPosition = new Vector2(0, 200);
            m_uiobjVictoryText.TextHasOutline = true;
            m_uiobjVictoryText.AccelerationTowardsTarget = 1;
        }

        public override void Unhide()
        {
            base.Unhide();

            // Resetting Y before setting the target means every showing starts the text from the
            // same spot above the screen.
            m_uiobjVictoryText.SetYPos(-300);
            m_uiobjVictoryText.SetTargetPosX(440);
            m_uiobjVictoryText.SetTargetPosY(200);
        }

        public override void HandleInput(GameTime gameTimeIn)
        {
            base.HandleInput(gameTimeIn);

            bool bConfirmed = LWInputHandler.WasKeyPressed(Keys.Enter) || LWInputHandler.WasKeyPressed(Keys.Space);

            // Indices 0 to 3 cast to PlayerIndex cover the four gamepad slots, so a confirm from
            // any pad counts.
            for (int i = 0; i < 4; i++)
            {
                bConfirmed = bConfirmed
                    || LWInputHandler.WasButtonPressed((PlayerIndex)i, Buttons.A)
                    || LWInputHandler.WasButtonPressed((PlayerIndex)i, Buttons.B)
                    || LWInputHandler.WasButtonPressed((PlayerIndex)i, Buttons.Start);
            }

            // The cast throws InvalidCastException if MainGameScene is not an EI2_MainGame.
            if (bConfirmed)
            {
                ((EI2_MainGame)LWUIManager.MainGameScene).ResetES7GameData();
            }
        }
    }
}
