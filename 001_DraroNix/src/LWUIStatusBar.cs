/*
 * Draws a UI bar whose on-screen width grows with Value relative to MaxValue, by stretching its
 * texture into a destination rectangle placed at the object's position. The sizes and values start
 * as LWDefs.INVALID_DATA, so they need setting before the bar shows anything meaningful. Draw
 * skips editor-only, destroyed, hidden or untextured bars. It then picks the source rectangle,
 * sizes the destination and hands both to the SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DraroNix
{
   public class LWUIStatusBar : LWUIObject
   {
      private int m_intValue;
      private int m_intMaxValue;
      private int m_intMaxWidth;
      private int m_intMaxHeight;
      private bool m_bIsVertical;

      public int Value { get { return m_intValue; } set { m_intValue = value; } }
      public int MaxValue { get { return m_intMaxValue; } set { m_intMaxValue = value; } }
      public int MaxWidth { get { return m_intMaxWidth; } set { m_intMaxWidth = value; } }
      public int MaxHeight { get { return m_intMaxHeight; } set { m_intMaxHeight = value; } }
      public bool IsVertical { get { return m_bIsVertical; } set { m_bIsVertical = value; } }

      public LWUIStatusBar(LWGameScene parentGameSceneIn, string strInternalNameIn)
         : base(parentGameSceneIn, strInternalNameIn)
      {
         m_intValue = LWDefs.INVALID_DATA;
         m_intMaxValue = LWDefs.INVALID_DATA;
         m_intMaxHeight = LWDefs.INVALID_DATA;
         m_intMaxWidth = LWDefs.INVALID_DATA;
         m_bIsVertical = false;
      }

      public override void Draw(SpriteBatch inSpriteBatch)
      {
         //Don't draw this object in production mode if it's an editor-only object
         if (m_objectTemplate != null)
         {
            // An "[OnlyShowInEditor]" entry in the template's general data hides the bar unless
            // the scene's editor is on.
            if (m_objectTemplate.DoesGeneralDataExist("[OnlyShowInEditor]") &&
                m_sceneParent.IsEditorEnabled() == false)
            {
               return;
            }
         }

         if (m_bIsDestroyed || m_bIsHidden) //Don't draw if we've been destroyed
            return;

         if (m_tex2dSpriteTexture == null) //No image to draw
            return;

         SpriteEffects effectsCurrent = SpriteEffects.None;

         //Default behavior
         Rectangle rectCurSpriteRect = Rectangle.Empty;
         if (m_spriteManager != null)
         {
            rectCurSpriteRect = m_spriteManager.GetRectForCurAnimation(m_intDirection);
         }
         else
         {
            if (m_rectDrawSourceOverride != Rectangle.Empty)
            {
               rectCurSpriteRect = m_rectDrawSourceOverride;
            }
            else
            {
               // With no sprite manager and no prior override, the whole texture becomes the
               // source and is cached in m_rectDrawSourceOverride for later draws.
               m_rectDrawSourceOverride = new Rectangle(0, 0, m_tex2dSpriteTexture.Width, m_tex2dSpriteTexture.Height);
               rectCurSpriteRect = m_rectDrawSourceOverride;
            }
         }
         m_rectDrawDestOverride.X = (int)GetXPos();
         m_rectDrawDestOverride.Y = (int)GetYPos();
         // Multiplying before dividing keeps integer precision: Value 30, MaxValue 120 and
         // MaxWidth 200 give 6000 / 120 = 50 pixels. The result truncates, and any Value at or
         // above MaxValue draws the full width.
         if (m_intValue < m_intMaxValue)
            m_rectDrawDestOverride.Width = (m_intValue * m_intMaxWidth) / m_intMaxValue;
         else
            m_rectDrawDestOverride.Width = m_intMaxWidth;
         // Height never scales; only the width reflects the value.
         m_rectDrawDestOverride.Height = m_intMaxHeight;

         // Since all four fields were just set, this test fails only when position, width and
         // height are all zero; then the unstretched draw at CalcDrawPosition with m_fScale is
         // used.
         if (m_rectDrawDestOverride != Rectangle.Empty)
         {
            inSpriteBatch.Draw(m_tex2dSpriteTexture, m_rectDrawDestOverride,
                               rectCurSpriteRect, Color.White, 0.0f, 
                               m_v2Origin, effectsCurrent, 0.0f);
         }
         else
         {
            inSpriteBatch.Draw(m_tex2dSpriteTexture, CalcDrawPosition(), rectCurSpriteRect, Color.White, 0.0f, 
                               m_v2Origin, m_fScale, effectsCurrent, 0.0f);
         }
      }
   }
}
