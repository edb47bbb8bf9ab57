/*
 * Plays back the frames of one animation taken from a sprite pack. It tracks the current animation
 * name, the frame index and the time spent on that frame. Update adds elapsed game time and
 * advances frames. The rectangle and particle getters pass the current animation and frame to the
 * pack. Without a pack, the animation stays null and the getters return empty values.
 */
using Microsoft.Xna.Framework;

namespace DraroNix
{
    public class LWSpriteManager
    {
        private int m_intAnimationFrameCurrent;
        private int m_intAnimationFrameTotal;
        private int m_intCurFrameElapsedMS;
        /// <summary>
        /// Milliseconds each frame is shown, compared against m_intCurFrameElapsedMS in Update.
        /// </summary>
        private int m_intCurFramerate;

        private string m_strCurAnimation;
        

        private LWSpritePack m_spritePack;

        public LWSpriteManager(LWSpritePack SpritePackIn) 
        {
            m_spritePack = SpritePackIn;
            // Every manager starts on Idle, and SetCurAnimation makes this a no-op when the pack
            // is null.
            SetCurAnimation("Idle");
        }

        public string GetSpritePackName()
        {
            if (m_spritePack == null)
            {
                return "";
            }

            return m_spritePack.GetInternalName();
        }

        public void SetCurAnimation(string strAnimIn)
        {
            if (m_spritePack == null)
            {
                return;
            }

            // An unknown name falls back to Idle instead of leaving the state unchanged.
            if (m_spritePack.HasAnimation(strAnimIn) == false)
            {
                strAnimIn = "Idle";
            }
            // Returning early for the same name lets callers set the animation every tick without
            // restarting it at frame 0.
            if (m_strCurAnimation == strAnimIn)
            {
                return;
            }
            m_strCurAnimation = strAnimIn;
            m_intAnimationFrameCurrent = 0;
            m_intAnimationFrameTotal = m_spritePack.GetFramesOfAnimation(m_strCurAnimation);
            m_intCurFrameElapsedMS = 0;
            m_intCurFramerate = m_spritePack.GetFramerateOfAnimation(m_strCurAnimation);
        }

        public string GetCurAnimation()
        {
            return m_strCurAnimation;
        }

        public Rectangle GetRectForCurAnimation(int intDirectionIn)
        {
            if (m_spritePack == null)
            {
                return Rectangle.Empty;
            }

            return m_spritePack.GetRectFromAnimationState(m_strCurAnimation, m_intAnimationFrameCurrent, intDirectionIn);
        }

        public Rectangle GetTintFrameRectForCurAnimation(int intDirectionIn)
        {
            if (m_spritePack == null)
            {
                return Rectangle.Empty;
            }


            return m_spritePack.GetTintFrameRectFromAnimationState(m_strCurAnimation, m_intAnimationFrameCurrent, intDirectionIn);
        }

        public int GetCurAnimation_TotalFrames()
        {
            return m_intAnimationFrameTotal;
        }

        public string GetSpritesheetFilename()
        {
            if (m_spritePack == null)
            {
                return "";
            }

            return m_spritePack.GetSpriteSheetFilename();
        }

        public bool Update(GameTime GameTimeIn)
        {
            // A null GameTime still moves time forward by 4 ms per call.
            int intMSSinceLastUpdate = 4; // Initialize to a "reasonable" amount
            if (GameTimeIn != null)
            {
                intMSSinceLastUpdate = (int)GameTimeIn.ElapsedGameTime.TotalMilliseconds;
            }
            m_intCurFrameElapsedMS += intMSSinceLastUpdate;
            // At most one frame advances per call, with any overflow carried forward. For example,
            // at 100 ms per frame, 90 elapsed plus 16 gives 106, so the index advances and 6 ms is
            // kept. Single-frame animations never advance.
            if (m_intAnimationFrameTotal > 1 && m_intCurFrameElapsedMS > m_intCurFramerate)
            {
                m_intCurFrameElapsedMS = m_intCurFrameElapsedMS - m_intCurFramerate;
                m_intAnimationFrameCurrent++;
                // Wraps back to the first frame, so every animation loops.
                if (m_intAnimationFrameCurrent >= m_intAnimationFrameTotal)
                {
                    m_intAnimationFrameCurrent = 0;
                }
            }


            return true;
        }

        public LWSpawnDef GetAnimationParticlesSpawnDef()
        {
            if (m_spritePack == null)
            {
                return null;
            }

            return m_spritePack.GetAnimationParticlesSpawnDef(m_strCurAnimation);
        }

    }
}
