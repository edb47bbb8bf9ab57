using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DraroNix
{
	/// <summary>
	/// A stretch object is a GameObject that is "stretched out" between endcaps.
	/// </summary>
	public class LWStretchObject : LWGameObject
	{
		// CONSTANTS ///////////////////////////////////////////////////////////////
		// The number of endcaps.
		public static int ENDCAP_COUNT;

		// The first endcap (left or top).
		public static int FIRST_ENDCAP_INDEX;

		// The second endcap (right or bottom).
		public static int SECOND_ENDCAP_INDEX;

		// STRUCTURES //////////////////////////////////////////////////////////////
		// Endcaps.
		private LWBasicObject[] m_aobjectEndcaps;

		// MEMBERS /////////////////////////////////////////////////////////////////
		// The stretch width.
		private int m_intStretchWidth;

		#region Get
		public int StretchWidth
		{
			get { return m_intStretchWidth; }
			set { m_intStretchWidth = value; }
		}
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parentGameSceneIn">The GameScene to which this object
		/// belongs.</param>
		/// <param name="strInternalNameIn">An internal name for this object.</param>
		public LWStretchObject(LWGameScene parentGameSceneIn,
			string strInternalNameIn) : base(parentGameSceneIn, strInternalNameIn)
		{
			// These statics keep their default of 0 until the first instance is constructed, and
			// every construction writes the same values again.
			LWStretchObject.ENDCAP_COUNT = 2;
			LWStretchObject.FIRST_ENDCAP_INDEX = 0;
			LWStretchObject.SECOND_ENDCAP_INDEX = 1;

			// Create the endcap pack.
			m_aobjectEndcaps = new LWBasicObject[ENDCAP_COUNT];
			m_aobjectEndcaps[FIRST_ENDCAP_INDEX] = null;
			m_aobjectEndcaps[SECOND_ENDCAP_INDEX] = null;

			// INVALID_DATA means no stretch width is set, and CalcWidth then falls back to the
			// base width.
			m_intStretchWidth = LWDefs.INVALID_DATA;
		}

		/// <summary>
		/// Creates an endcap.
		/// </summary>
		/// <param name="intEndcapIndexIn">The endcap index to create.</param>
		/// <param name="spritePackIn">The SpritePack from which to 
		/// create the endcap.</param>
		/// <returns>The created BasicObject endcap.</returns>
		public LWBasicObject CreateEndcap(int intEndcapIndexIn, LWSpritePack
			spritePackIn)
		{
			// Generate the instance name.
			string strName = "Endcap";
			strName = strName+intEndcapIndexIn;

			// Create the content.
			LWBasicObject objectEndcap = new LWBasicObject(m_sceneParent,
				strName);
			objectEndcap.SetSpritePack(spritePackIn);
			// The index must be FIRST_ENDCAP_INDEX or SECOND_ENDCAP_INDEX, or the array access
			// throws. An existing endcap at that index is replaced.
			m_aobjectEndcaps[intEndcapIndexIn] = objectEndcap;

			// Make sure all the endcaps have the same color tint.
			m_aobjectEndcaps[intEndcapIndexIn].SetTintColor(m_tintColor);

			return objectEndcap;
		}

		#region Position
		/// <summary>
		/// Sets the position.
		/// NOTE: Currently assumes a rectangular and horizontal stretch.
		/// </summary>
		/// <param name="fXIn">The x-coordinate.</param>
		/// <param name="fYIn">The y-coordinate.</param>
		/// <param name="fZIn">The z-coordinate.</param>
		public override void SetPosition(float fXIn, float fYIn, float fZIn)
		{
			// Position the middle first, then place the endcaps around it.
			base.SetPosition(fXIn, fYIn, fZIn);

			// Determine the stretch width, which will be stretched in the middle
			// portion.
			float fMiddleWidth = StretchWidth;

			// Set both the endcaps.
			float fFirstEndcapWidth = 0.0f;
			float fFirstEndcapHeight = 0.0f;
			if(m_aobjectEndcaps[FIRST_ENDCAP_INDEX] != null)
			{
				m_aobjectEndcaps[FIRST_ENDCAP_INDEX].SetPosition(fXIn, fYIn);
				float fWidth = m_aobjectEndcaps[FIRST_ENDCAP_INDEX].
					CalcWidth();
				fMiddleWidth = fMiddleWidth-fWidth;
				fFirstEndcapWidth = fFirstEndcapWidth+fWidth;
			}
			if(m_aobjectEndcaps[SECOND_ENDCAP_INDEX] != null)
			{
				float fWidth = m_aobjectEndcaps[SECOND_ENDCAP_INDEX].
					CalcWidth();
				m_aobjectEndcaps[SECOND_ENDCAP_INDEX].SetPosition(
					fXIn+StretchWidth-fWidth, fYIn);
				fMiddleWidth = fMiddleWidth-fWidth;
			}

			// Figure out the destination rectangle.
			// NOTE: The middle destination rectangle does NOT need to have any
			// offset applied.
			int intDrawDestX = (int)(fXIn+fFirstEndcapWidth);
			// fFirstEndcapHeight is never changed from 0, so the middle starts at fYIn. Only a
			// horizontal offset applies.
			int intDrawDestY = (int)(fYIn+fFirstEndcapHeight);

			// Set the draw destination rectangle to override what the main
			// BasicObject will do.
			DrawDestinationRectangleOverride = new Rectangle(
				intDrawDestX, intDrawDestY, (int)fMiddleWidth, 24);
		}
		#endregion

		#region Bounding Box
		/// <summary>
		/// Sets the bounding box using the offsets.
		/// NOTE: The bounding box needs to be using pixel units.
		/// </summary>
		/// <param name="intTopOffsetIn">The top offset.</param>
		/// <param name="intBottomOffsetIn">The bottom offset.</param>
		/// <param name="intLeftOffsetIn">The left offset.</param>
		/// <param name="intRightOffsetIn">The right offset.</param>
		public virtual void SetBoundingBoxUsingOffsets(int intTopOffsetIn,
			int intBottomOffsetIn, int intLeftOffsetIn, int intRightOffsetIn)
		{
			int intLeft = intLeftOffsetIn;
			int intTop = intTopOffsetIn;
			// CalcWidth returns the stretch width once set, so set StretchWidth before this call
			// to get a box spanning the stretch. For example, width 200 with right offset 4 gives
			// right 196.
			int intRight = (int)CalcWidth()-intRightOffsetIn;
			// CalcHeight includes the taller endcap, so the box bottom follows it.
			int intBottom = (int)CalcHeight()-intBottomOffsetIn;
			SetBoundingBox(intLeft, intTop, intRight, intBottom);
		}
		#endregion

		#region Measurements
		/// <summary>
		/// Calculates the width.
		/// </summary>
		/// <returns>The width.</returns>
		public override float CalcWidth()
		{
			if(m_intStretchWidth != LWDefs.INVALID_DATA)
			{
				return m_intStretchWidth;
			}
			return base.CalcWidth();
		}

		/// <summary>
		/// Calculates the height.
		/// </summary>
		/// <returns>The height.</returns>
		public override float CalcHeight()
		{
			float fEndcapHeight = 0.0f;
			float fObjectHeight = base.CalcHeight();

			// Get the appropriate endcap height.
			if(m_aobjectEndcaps[FIRST_ENDCAP_INDEX] != null)
			{
				// Only the first endcap's height counts when it exists. The second is used only
				// when the first is absent.
				fEndcapHeight = m_aobjectEndcaps[FIRST_ENDCAP_INDEX].
					CalcHeight();
			}
			else if(m_aobjectEndcaps[SECOND_ENDCAP_INDEX] != null)
			{
				fEndcapHeight = m_aobjectEndcaps[SECOND_ENDCAP_INDEX].
					CalcHeight();
			}
			// No endcaps exist.
			else
			{
				return fObjectHeight;
			}

			// Figure out the max height.
			float fMaxHeight = System.Math.Max(fObjectHeight, fEndcapHeight);
			return fMaxHeight;
		}
		#endregion

		#region Visuals
		/// <summary>
		/// Sets the tint color.
		/// NOTE: All other endcaps and parts are also set to the same tint.
		/// </summary>
		/// <param name="colorIn">The tint color.</param>
		public override void SetTintColor(Color colorIn)
		{
			m_tintColor = colorIn;
			if(m_aobjectEndcaps[FIRST_ENDCAP_INDEX] != null)
			{
				m_aobjectEndcaps[FIRST_ENDCAP_INDEX].SetTintColor(colorIn);
			}
			if(m_aobjectEndcaps[SECOND_ENDCAP_INDEX] != null)
			{
				m_aobjectEndcaps[SECOND_ENDCAP_INDEX].SetTintColor(colorIn);
			}
		}
		#endregion

		/// <summary>
		/// Called when the GameObject should DRAW itself.
		/// </summary>
		/// <param name="spriteBatchIn">The Sprite Batch from the Scene to which this
		/// GameObject belongs.</param>
		public override void Draw(SpriteBatch spriteBatchIn)
		{
			// Draw the BasicObject first (the middle bit).
			base.Draw(spriteBatchIn);

			// Draw the Endcaps.
			for(int i = 0; i < ENDCAP_COUNT; i++)
			{
				// Endcaps not yet created are skipped. Existing ones are submitted after the
				// middle.
				if(m_aobjectEndcaps[i] != null)
				{
					m_aobjectEndcaps[i].Draw(spriteBatchIn);
				}
			}
		}
	}
}
