/*
 * Shows the trial-mode screen, where a full-screen image drops in from above each time the window
 * is shown and any of the four pads can leave or try to buy. B or Escape returns to the title
 * screen. A or Enter opens the Marketplace for that pad's signed-in gamer when they may purchase
 * content; otherwise it floats a short sign-in message.
 */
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
    public class ES7_TrialWnd : LWBasicWindow
    {
        private LWUIObject m_uiobjBGImage;

        public ES7_TrialWnd(Game gameParentIn) : base(gameParentIn)
        {
            this.BGColor = Color.Black;
            this.ScreenName = "TrialWnd";

            m_uiobjBGImage = this.NewUIObject("Logo", 1, -700, "");
            m_uiobjBGImage.LoadContent(LWFileManager.ContentManager, "ES7_TrialScreen");
            m_uiobjBGImage.SetScale(3);
            m_uiobjBGImage.AccelerationTowardsTarget = 1; 
        }

        public override void Unhide()
        {
            base.Unhide();

            // Resetting to y = -700 and retargeting (1, 1) on every Unhide makes the image drop in
            // again each time the screen is shown, not only the first time.
            m_uiobjBGImage.SetYPos(-700);
            m_uiobjBGImage.SetTargetPosX(1);
            m_uiobjBGImage.SetTargetPosY(1);
        }

        public override void HandleInput(GameTime gameTimeIn)
        {
            base.HandleInput(gameTimeIn);

            for (int i = 0; i < 4; i++)
            {
                // The keyboard keys are tested only when i is 0, so one key press acts once rather
                // than once per pad.
                if (LWInputHandler.WasButtonPressed((PlayerIndex)i, Buttons.B) || (i == 0 && LWInputHandler.WasKeyPressed(Keys.Escape)))
                {
                    LWUIManager.SetActiveWindowByName("TitleScreen");
                }
                else if (LWInputHandler.WasButtonPressed((PlayerIndex)i, Buttons.A) || (i == 0 && LWInputHandler.WasKeyPressed(Keys.Enter)))
                {
                    // While the Guide is already open, the Marketplace is not requested and the
                    // press simply returns to the title screen.
                    if (Guide.IsVisible == false)
                    {
                        if (Gamer.SignedInGamers[(PlayerIndex)i] != null &&
                            Gamer.SignedInGamers[(PlayerIndex)i].Privileges.AllowPurchaseContent == true)
                        {
                            Guide.ShowMarketplace((PlayerIndex)i);
                            LWUIManager.SetActiveWindowByName("TitleScreen");
                        }
                        else
                        {
                            // Each failed press creates a new message object, so repeated presses
                            // show several at once. Each starts moving up with a destruction timer
                            // set, and its positive Y acceleration slows that upward motion.
                            LWUIObject failMessage = this.NewUIObject("", 100, 500, "");
                            failMessage.Text = "Must Sign In!";
                            failMessage.SetYVelocity(-1);
                            failMessage.DestroySelfWhenAlphaIsBelow = 0;
                            failMessage.SetScale(3);
                            failMessage.TextHasOutline = true;
                            failMessage.SetDestructionTimer(100);
                            failMessage.SetYAcceleration(0.05f);
                        }
                    }
                    else
                    {
                        LWUIManager.SetActiveWindowByName("TitleScreen");
                    }
                }
            }
        }
    }
}
