/*
 * Stores a sprite's animation frames as source rectangles indexed by direction and frame number,
 * plus an optional parallel table of tint frames created on first use. Frames are set one at a
 * time or by slicing a horizontal strip into equal-width frames. Lookups fall back to direction 0
 * when the requested direction is out of range or its slot is empty. ParseFromStream fills the
 * tables from pipe-delimited tag lines until the end tag and hands the reader to an LWSpawnDef for
 * the particle block; InitDataTags must run before any parse.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace DraroNix
{
    public class LWSpriteState
    {
        public enum DATATAGS
        {
            DATATAG_ID_DIRECTIONALANIMATION,
            DATATAG_ID_COPYDIRECTIONALDATA,
            DATATAG_ID_ANIMATIONPARTICLE,
            DATATAG_ID_FRAMERATE,
            DATATAG_ID_END,
        }

        /// <summary>
        /// Static and null until InitDataTags runs, so parsing before that throws
        /// NullReferenceException.
        /// </summary>
        private static Dictionary<string, DATATAGS> m_mapDataTags;


        /// <summary>
        /// The constructor sets this to 30; a [Framerate] line overrides it.
        /// </summary>
        private int m_intFramerate;

        /// <summary>
        /// Indexed [direction, frame]. Unset slots stay Rectangle.Empty, which GetFrame treats as
        /// missing.
        /// </summary>
        private Rectangle[,] m_arectFrames;
        /// <summary>
        /// Stays null until the first AddTintableFrame; while null, GetTintFrame returns
        /// Rectangle.Empty.
        /// </summary>
        private Rectangle[,] m_arectTintFrames;

        private LWSpawnDef m_spawndefAnimationParticle;


        // animation/frame information
        private int m_intFrames;
        /// <summary>
        /// Either LWDefs.DIRECTIONS.COUNT or 1; fixes the first dimension of both frame tables.
        /// </summary>
        private int m_intDirections;


        public int Framerate { get { return m_intFramerate; } set { m_intFramerate = value; } }
        public LWSpawnDef AnimationParticleSpawnDef { get { return m_spawndefAnimationParticle; } }


        /**
        * Generates stuff with the passed dimensions
        */
        public LWSpriteState(int intFramesIn, bool bMultidirectionalIn)
        {
            m_intFramerate = 30;

            m_intFrames = intFramesIn;
            if (bMultidirectionalIn)
            {
                // 4 corners + 4 directions + static pose
                m_intDirections = (int)LWDefs.DIRECTIONS.COUNT;
            }
            else
            {
                // Only row 0 exists, and GetFrame redirects any higher direction to it.
                m_intDirections = 1;
            }

            // declare the frames memory
            m_arectFrames = new Rectangle[m_intDirections, m_intFrames];
            m_arectTintFrames = null; // don't setup the tint memory until necessary

            m_spawndefAnimationParticle = null;
        }

        /**
        * Set an individual frame
        */
        public void AddFrame(int intFrameNumIn, Rectangle rectFrameIn)
        {
            AddFrame(intFrameNumIn, rectFrameIn, 0);
        }
        public void AddFrame(int intFrameNumIn, Rectangle rectFrameIn, int intDirectionIn)
        {
            // Frame numbers at or past the frame count are dropped silently. The direction is not
            // range-checked here, so one past the table throws IndexOutOfRangeException.
            if (intFrameNumIn < m_intFrames)
            {
                m_arectFrames[intDirectionIn, intFrameNumIn] = rectFrameIn;
            }
        }

        /**
        * This function takes an animation strip (where all the frames are
        * in a single row), chops it up into individual frames, then adds
        * them into the sprite state.
        */
        public void AddAnimation(Rectangle rectAnimationStripIn, Rectangle rectFrameSizeIn)
        {
            AddAnimation(rectAnimationStripIn, rectFrameSizeIn, 0);
        }
        public void AddAnimation(Rectangle rectAnimationStripIn, Rectangle rectFrameSizeIn, int intDirectionIn)
        {
            int intNumFrames;
            int intXPos;
            int intYPos;
            Rectangle rectFrame;

            // Integer division: a strip 100 wide with 32-wide frames yields 3 frames, and the last
            // 4 pixels are ignored. Only the frame size's width is used.
            intNumFrames = rectAnimationStripIn.Width / rectFrameSizeIn.Width;

            for (int i = 0; i < intNumFrames; i++)
            {
                // Frame i starts i frame-widths right of the strip: with strip X 64 and width 32,
                // frames start at 64, 96 and 128.
                intXPos = rectAnimationStripIn.X + (rectFrameSizeIn.Width * i);
                intYPos = rectAnimationStripIn.Y;
                // Frame height comes from the strip, not from the frame-size rectangle.
                rectFrame = new Rectangle(intXPos, intYPos, rectFrameSizeIn.Width, rectAnimationStripIn.Height);
                // Frames beyond the frame count given at construction are discarded by AddFrame.
                AddFrame(i, rectFrame, intDirectionIn);
            }
        }

        public void AddTintableFrame(int intFrameNumIn, Rectangle rectFrameIn)
        {
            AddTintableFrame(intFrameNumIn, rectFrameIn, 0);
        }
        public void AddTintableFrame(int intFrameNumIn, Rectangle rectFrameIn, int intDirectionIn)
        {
            if (m_arectTintFrames == null)
            {
                // Same dimensions as the main table, so tint and plain frames line up slot for
                // slot.
                m_arectTintFrames = new Rectangle[m_intDirections, m_intFrames];
            }

            if (intFrameNumIn < m_intFrames)
            {
                m_arectTintFrames[intDirectionIn, intFrameNumIn] = rectFrameIn;
            }
        }

        public void AddTintableAnimation(Rectangle rectAnimationStripIn, Rectangle rectFrameSizeIn)
        {
            AddTintableAnimation(rectAnimationStripIn, rectFrameSizeIn, 0);
        }
        public void AddTintableAnimation(Rectangle rectAnimationStripIn, Rectangle rectFrameSizeIn, int intDirectionIn)
        {
            int intNumFrames;
            int intXPos;
            int intYPos;
            Rectangle rectFrame;

            // Same slicing as AddAnimation: width divided by frame width, with each frame taking
            // the strip's height.
            intNumFrames = rectAnimationStripIn.Width / rectFrameSizeIn.Width;

            for (int i = 0; i < intNumFrames; i++)
            {
                intXPos = rectAnimationStripIn.X + (rectFrameSizeIn.Width * i);
                intYPos = rectAnimationStripIn.Y;
                rectFrame = new Rectangle(intXPos, intYPos, rectFrameSizeIn.Width, rectAnimationStripIn.Height);
                AddTintableFrame(i, rectFrame, intDirectionIn);
            }
        }

        public Rectangle GetFrame(int intFrameNumIn, int intDirectionIn)
        {
            // Example: asking for direction 5 on a single-direction sprite returns row 0. The
            // frame number is not range-checked and throws if it is out of bounds.
            if (intDirectionIn >= m_intDirections || m_arectFrames[intDirectionIn, intFrameNumIn] == Rectangle.Empty)
            {
                return m_arectFrames[0, intFrameNumIn];
            }
            return m_arectFrames[intDirectionIn, intFrameNumIn];
        }

        public Rectangle GetTintFrame(int intFrameNumIn, int intDirectionIn)
        {
            if (m_arectTintFrames == null)
            {
                return Rectangle.Empty;
            }

            // Same fallback as GetFrame; row 0 may itself be Empty if it was never set.
            if (intDirectionIn >= m_intDirections || m_arectTintFrames[intDirectionIn, intFrameNumIn] == Rectangle.Empty)
            {
                return m_arectTintFrames[0, intFrameNumIn];
            }
            return m_arectTintFrames[intDirectionIn, intFrameNumIn];
        }

        public void CopyDirectionalData(int intDirToCopy, int intDirToFill)
        {
            // Out-of-range directions make this a no-op instead of throwing.
            if (intDirToCopy >= m_intDirections || intDirToFill >= m_intDirections)
            {
                return;
            }

            // copy the data
            for (int i = 0; i < m_intFrames; i++)
            {
                // Copies the whole row, Empty slots included, so existing frames in the target
                // direction are overwritten.
                m_arectFrames[intDirToFill, i] = m_arectFrames[intDirToCopy, i];
                if (m_arectTintFrames != null)
                {
                    m_arectTintFrames[intDirToFill, i] = m_arectTintFrames[intDirToCopy, i];
                }
            }
        }

        public int GetFrameCount()
        {
            return m_intFrames;
        }


        public virtual void ParseFromStream(StreamReader streamReaderIn)
        {
            string strLine;
            char[] aDelimeter;
            string[] astrSplitLine;

            do
            {
                // parse for important info
                strLine = streamReaderIn.ReadLine();
                // Lines holding only spaces are not empty; their first field matches no tag, so
                // they are skipped below.
                if (strLine != "")
                {
                    aDelimeter = new char[1];
                    aDelimeter[0] = '|';
                    astrSplitLine = strLine.Split(aDelimeter);

                    // Anything that is not a known tag, such as a comment line, is ignored.
                    if (m_mapDataTags.ContainsKey(astrSplitLine[0]))
                    {
                        DATATAGS dataTag = m_mapDataTags[astrSplitLine[0]];

                        if (dataTag == DATATAGS.DATATAG_ID_DIRECTIONALANIMATION)
                        {
                            // Field layout: [1] direction name, [2..5] strip X, Y, width, height,
                            // [6..9] frame-size rectangle. A non-numeric field makes
                            // Convert.ToInt32 throw FormatException.
                            AddAnimation(new Rectangle(Convert.ToInt32(astrSplitLine[2]), Convert.ToInt32(astrSplitLine[3]), Convert.ToInt32(astrSplitLine[4]), Convert.ToInt32(astrSplitLine[5])),
                                            new Rectangle(Convert.ToInt32(astrSplitLine[6]), Convert.ToInt32(astrSplitLine[7]), Convert.ToInt32(astrSplitLine[8]), Convert.ToInt32(astrSplitLine[9])),
                                            LWDefs.GetDirectionFromString(astrSplitLine[1]));
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_COPYDIRECTIONALDATA)
                        {
                            // The first direction is the source and the second is the one filled.
                            CopyDirectionalData(LWDefs.GetDirectionFromString(astrSplitLine[1]), LWDefs.GetDirectionFromString(astrSplitLine[2]));
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_ANIMATIONPARTICLE)
                        {
                            // The spawn def reads its own block from the same reader, and any
                            // earlier particle spawn def is replaced.
                            m_spawndefAnimationParticle = new LWSpawnDef("");
                            m_spawndefAnimationParticle.ParseFromStream(streamReaderIn);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_FRAMERATE)
                        {
                            Framerate = Convert.ToInt32(astrSplitLine[1]);
                        }
                        else if (dataTag == DATATAGS.DATATAG_ID_END)
                        {
                            // Returns right after the end tag, so the caller continues reading
                            // from the next line.
                            return;
                        }
                    }
                }
            } while (streamReaderIn.EndOfStream == false);
        }

        public static void InitDataTags()
        {
            // Builds a new dictionary on each call, so calling it again does not throw on
            // duplicate keys.
            m_mapDataTags = new Dictionary<string, DATATAGS>();
            m_mapDataTags.Add("[DirectionalAnimation]", DATATAGS.DATATAG_ID_DIRECTIONALANIMATION);
            m_mapDataTags.Add("[CopyDirectionalData]", DATATAGS.DATATAG_ID_COPYDIRECTIONALDATA);
            m_mapDataTags.Add("[Framerate]", DATATAGS.DATATAG_ID_FRAMERATE);
            m_mapDataTags.Add("[ANIMATIONPARTICLESPAWNDEF]", DATATAGS.DATATAG_ID_ANIMATIONPARTICLE);
            m_mapDataTags.Add("[ENDSPRITESTATE]", DATATAGS.DATATAG_ID_END);
        }
    }
}
