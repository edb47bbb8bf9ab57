/*
 * Shows a logo on a black screen, timed by a frame counter rather than elapsed time. Each Update
 * call adds one to the counter, picks the logo's alpha from fixed tick ranges and starts the title
 * music once. After the sequence it makes "TitleScreen" the active window. The counter is only
 * zeroed in the constructor.
 */
using DraroNix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DraroNixSandbox
{
    public class ES7_CompanyBumper : LWBasicWindow
    {
        private LWUIObject m_uiobjBGImage;
        private int m_intScreenTime;


        public ES7_CompanyBumper(Game gameParentIn)
            : base(gameParentIn)
        {
            this.BGColor = Color.Black;
            this.ScreenName = "CompanyBumperWnd";
            m_intScreenTime = 0;

            m_uiobjBGImage = NewUIObject("Logo", 0, 0, "");
            m_uiobjBGImage.LoadContent(LWFileManager.ContentManager, "ES7_JalmetroBumper");
            m_uiobjBGImage.SetScale(3);
            m_uiobjBGImage.Alpha = 0;
        }

        public override void Unhide()
        {
            base.Unhide();
        }

        public override void Update(GameTime gameTimeIn, ContentManager contentIn)
        {
            m_intScreenTime++;
            base.Update(gameTimeIn, contentIn);

            // With the offset of 30, the logo is invisible until tick 50, then shows at alpha 90
            // and then 180, and stays fully opaque from tick 110 to 319. It drops back to 90 and
            // then to 0 from tick 340. The music starts exactly at tick 60.
            int intOffset = 30;

            if (m_intScreenTime == intOffset+30)
            {
                LWSoundsystem.PlayMusic("ES7_TitleTheme");
            }

            if (m_intScreenTime < intOffset+20)
            {
                m_uiobjBGImage.Alpha = 0;
            }
            else if (m_intScreenTime < intOffset+60)
            {
                m_uiobjBGImage.Alpha = 90;
            }
            else if (m_intScreenTime < intOffset+80)
            {
                m_uiobjBGImage.Alpha = 180;
            }
            else if (m_intScreenTime < intOffset+290)
            {
                m_uiobjBGImage.Alpha = 255;
            }
            else if (m_intScreenTime < intOffset+310)
            {
                m_uiobjBGImage.Alpha = 90;
            }
            else if (m_intScreenTime < intOffset+320)
            {
                m_uiobjBGImage.Alpha = 0;
            }

            // From tick 361 on, this holds on every later call. Once past tick 349, no alpha
            // branch matches, so the logo keeps its last value of 0.
            if (m_intScreenTime > intOffset+330)
            {
                LWUIManager.SetActiveWindowByName("TitleScreen");
            }
        }
    }
}
