using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DraroNix
{
   /// <summary>
   /// Camera that follows one target, the average position of a target list, or moves on its own,
   /// and builds the view matrix used when drawing.
   /// </summary>
   public class LWCamera2D : LWGameObject
   {
      private int m_intViewportWidth;
      private int m_intViewportHeight;

      protected Rectangle m_rectViewport;
      protected float m_fZoom;
      protected float m_fRotation;
      protected Matrix m_matTransform;
      protected LWGameObject m_gameobjTarget;
      protected List<LWGameObject> m_agameobjTargets; //Multiple objects we can track
      protected Rectangle m_rectCameraBounds; //Area of the game screen within which we will track

      public int ViewportWidth { get { return m_intViewportWidth; } set { m_intViewportWidth = value; } }
      public int ViewportHeight { get { return m_intViewportHeight; } set { m_intViewportHeight = value; } }
      public int ViewportTop { get { return m_rectViewport.Top; } }
      public int ViewportBottom { get { return m_rectViewport.Bottom; } }
      public int ViewportLeft { get { return m_rectViewport.Left; } }
      public int ViewportRight { get { return m_rectViewport.Right; } }
      public float Zoom { get { return m_fZoom; } }
      public LWGameObject TargetGameObject { get { return m_gameobjTarget; } }

      public LWCamera2D(LWGameScene parentGameSceneIn, string strInternalNameIn)
         : base(parentGameSceneIn, strInternalNameIn)
      {
         // Default viewport size. The bounds and the viewport rectangle use these fields, while
         // CalcCameraTransform uses the graphics device's viewport size instead.
         m_intViewportWidth = 1200;
         m_intViewportHeight = 720;

         m_rectViewport = new Rectangle(0, 0, m_intViewportWidth, m_intViewportHeight);
         m_fZoom = 1.0f;
         m_fRotation = 0.0f;

         m_gameobjTarget = null;
         m_agameobjTargets = new List<LWGameObject>();
         m_rectCameraBounds = Rectangle.Empty;
         m_objectType = LWDefs.OBJECT_TYPES.GAME_OBJ; //Must behave like a GameObj, not SidescrollerObj.
      }

      public void SetCameraBoundsFromTilemap(LWTilemap tilemapIn)
      {
         //Make sure viewport doesn't cross outside the tilemap
         int intCenterOfViewportX = m_intViewportWidth / 2;
         int intCenterOfViewportY = m_intViewportHeight / 2;

         // The bounds are the range of the camera centre that keeps the whole viewport on the map.
         // A 3200 px wide map with a 1200 px viewport gives X from 600 and width 2000, so the
         // centre stays within 600..2600. A map smaller than the viewport gives a negative width.
         Rectangle rectBounds = new Rectangle(intCenterOfViewportX, intCenterOfViewportY,
                                              tilemapIn.CalcTotalPixelWidth() - m_intViewportWidth,
                                              tilemapIn.CalcTotalPixelHeight() - m_intViewportHeight);

         m_rectMovementBounds = rectBounds;
      }

      public void AdjustZoom(float fChangeIn)
      {
         m_fZoom += fChangeIn;
         // Zoom is clamped to 0.2..1.5 after every change.
         if (m_fZoom < 0.2f)
              m_fZoom = 0.2f;
         else if (m_fZoom > 1.5f)
            m_fZoom = 1.5f;
      }

      public void AdjustRotation(float fChangeIn)
      {
         m_fRotation += fChangeIn;
      }

      public override void RecalcDirection()
      {
         m_intDirection = (int)LWDefs.DIRECTIONS.DEFAULT; //Never change our direction (for now)
      }

      public Matrix CalcCameraTransform(GraphicsDevice graphicsDeviceIn)
      {
         // The order matters. Shift the camera position to the origin, rotate and scale about it,
         // then move it to the screen centre. With the camera at (1000,500) on a 1200x720 screen,
         // that world point lands at (600,360). Position is cut to whole pixels, and rotation is
         // in radians and never wrapped.
         m_matTransform = Matrix.CreateTranslation(new Vector3((int)(-m_v3BasePosition.X), (int)(-m_v3BasePosition.Y), 0)) *
                          Matrix.CreateRotationZ(m_fRotation) *
                          Matrix.CreateScale(new Vector3(m_fZoom, m_fZoom, 0)) *
                          Matrix.CreateTranslation(new Vector3(graphicsDeviceIn.Viewport.Width * 0.5f, graphicsDeviceIn.Viewport.Height * 0.5f, 0));
         return m_matTransform;
      }

      public void SetTargetGameObj(LWGameObject gameobjIn)
      {
         m_gameobjTarget = gameobjIn;
      }

      /// <summary>
      /// Steps to the next non-null entry after the current target. With no target it picks the
      /// first entry. After the last entry, or if the current target isn't in the list, it ends on
      /// null, which hands control back to list averaging in UpdateObject. A, B, C cycles null, A,
      /// B, C, null.
      /// </summary>
      public void CycleTargetUnit()
      {
         bool bCurFound = false;
         for (int i = 0; i < m_agameobjTargets.Count(); i++)
         {
            if (m_agameobjTargets[i] != null && m_gameobjTarget == null)
            {
               m_gameobjTarget = m_agameobjTargets[i];
               return;
            }

            if (bCurFound && m_agameobjTargets[i] != null)
            {
               m_gameobjTarget = m_agameobjTargets[i];
               return;
            }

            if (m_agameobjTargets[i] != null && m_agameobjTargets[i] == m_gameobjTarget)
               bCurFound = true;
         }
         m_gameobjTarget = null;
      }

      public void AddTargetGameObj(LWGameObject gameobjIn)
      {
         m_agameobjTargets.Add(gameobjIn);
      }

      public void ClearTargetGameObjects()
      {
         m_agameobjTargets.Clear();
      }

      public override void UpdateObject(GameTime gameTimeIn)
      {
         //If there's a target, move to track that
         if (m_gameobjTarget != null)
         {
            // The camera follows before the destroyed check, so it still moves to the target's
            // last spot on that frame.
            SetPosition((int)m_gameobjTarget.GetXPos(), (int)m_gameobjTarget.GetYPos());
            if (m_gameobjTarget.IsDestroyed())
               m_gameobjTarget = null;
         }
         //Or if multiple targets, center between them
         else if (m_agameobjTargets.Count() != 0)
         {
            float fAvgX = 0.0f;
            float fAvgY = 0.0f;
            float fMaxX = 0.0f;
            float fMinX = 999999.0f;
            for (int i = 0; i < m_agameobjTargets.Count(); i++)
            {
               float fCurX = m_agameobjTargets[i].GetXPos();
               fAvgX += fCurX;
               fAvgY += m_agameobjTargets[i].GetYPos();
               if (fCurX < fMinX)
                  fMinX = fCurX;
               if (fCurX > fMaxX)
                  fMaxX = fCurX;
            }
            // In editor mode the camera doesn't move in this branch. Outside it, zoom is reset to
            // 1 every frame, which undoes AdjustZoom.
            if (m_sceneParent.IsEditorEnabled() == false)
               SetPosition((int)(fAvgX / m_agameobjTargets.Count()), (int)(fAvgY / m_agameobjTargets.Count()));
            if (m_sceneParent.IsEditorEnabled() == false)
               m_fZoom = 1.0f;
         }
         else
         {
            //No target, so move on our own
            UpdateMovement();
         }

         // Bounds are not enforced in editor mode. The viewport below is centred on the position
         // after this clamp, so a centre of (600,360) gives a viewport at (0,0).
         if (m_sceneParent.IsEditorEnabled() == false)
            CheckMovementBounds(); //Can't move outside movement bounds

         //Center the viewport on the camera position
         m_rectViewport.X = (int)m_v3Position.X - m_intViewportWidth/2;
         m_rectViewport.Y = (int)m_v3Position.Y - m_intViewportHeight/2;
         m_rectViewport.Width = m_intViewportWidth;
         m_rectViewport.Height = m_intViewportHeight;
      }

      public override void Draw(SpriteBatch inSpriteBatch)
      {
         //Cameras never draw from GameScene
      }
   }
}
