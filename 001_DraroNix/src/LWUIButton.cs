/*
 * A UI button whose hit box grows to fit its caption. The box from the base class is made at least
 * three times the caption's size as measured in the "Retro_Small" font.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Linq;

namespace DraroNix
{
    public class LWUIButton : LWUIObject
    {
        public LWUIButton(LWGameScene parentGameSceneIn, string strInternalNameIn)
            : base(parentGameSceneIn, strInternalNameIn)
        {

        }

        public override Rectangle CalcAdjustedBoundingBox()
        {
            m_rectAdjustedBoundingBox = base.CalcAdjustedBoundingBox();

            // Adjust the bounding box if it needs it.
            SpriteFont fontBase = LWFileManager.ContentManager.Load<SpriteFont>("Retro_Small");
            // Each side takes the larger of the two values, so the box only grows. Text measuring
            // 20 by 8 gives 60 by 24, which turns a 50 by 30 box into 60 by 30.
            Vector2 vExtents = fontBase.MeasureString(m_strText) * 3;

            m_rectAdjustedBoundingBox.Width = Math.Max((int)vExtents.X, m_rectAdjustedBoundingBox.Width);
            m_rectAdjustedBoundingBox.Height = Math.Max((int)vExtents.Y, m_rectAdjustedBoundingBox.Height);

            return m_rectAdjustedBoundingBox;
        }
    }
}
