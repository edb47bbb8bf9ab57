/*
 * Holds the named animation states cut from one sprite sheet, along with the sheet's texture. A
 * pack is filled either by the Add helpers or by ParseFromStream. ParseFromStream reads
 * pipe-separated tag lines and hands each state's following lines to that state's own parser until
 * an end tag. InitDataTags must run once before any parsing, since the tag lookup is a static map
 * shared by all packs. LoadContent loads the texture separately, and lookups by an absent state
 * name return Rectangle.Empty, 0 or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace DraroNix
{
    // Goal here was to keep sprites code-editable,  so separated from content pipeline.
    //
    public class LWSpritePack
    {
        public enum DATATAGS
        {
            DATATAG_ID_SPRITESHEET = 0,

            DATATAG_ID_SPRITESTATE,

            DATATAG_ID_END,
        }

        /// <summary>
        /// Static map from tag text to DATATAGS, shared by all packs; it stays null until
        /// InitDataTags fills it.
        /// </summary>
        static Dictionary<string, DATATAGS> m_mapDataTags;

        string m_strInternalName;
        string m_strSpriteSheetFilename;

        Texture2D m_tex2dSpriteSheet;
        Dictionary<string, LWSpriteState> m_mapSpriteStates;
        /// <summary>
        /// Set only by a LoadContent call that has a filename, and cleared whenever the sheet
        /// filename changes.
        /// </summary>
        bool m_bHasContentBeenLoaded;

        // this is to specify if a sprite pack contains a sprite representing a tile.
        // Normally, a sprite will be a "sprite", image, but if we are defining a destructible object
        // that is also a tile, we can indicate that here.
        Vector2 m_v2TileSpan;
        LWTilemapObject.TILE_TYPE m_tileType;

        public LWSpritePack(string strInternalNameIn)
        {
            m_strInternalName = strInternalNameIn;
            m_strSpriteSheetFilename = "";
            m_tex2dSpriteSheet = null;
            m_mapSpriteStates = new Dictionary<string, LWSpriteState>();
            m_bHasContentBeenLoaded = false;
            m_v2TileSpan = new Vector2(1, 1);
            m_tileType = LWTilemapObject.TILE_TYPE.NONE;
        }

        public string GetInternalName()
        {
            return m_strInternalName;
        }

        /// <summary>
        /// Cuts one tile-sized frame from a grid by scaling the cell index by the tile size, so a
        /// 16x16 tile at cell (3,2) gives (48,32,16,16). Dictionary.Add throws if the state name
        /// already exists.
        /// </summary>
        public LWSpriteState AddTileHelper(string strStateNameIn, Vector2 v2TileSizeIn, int intXIn, int intYIn)
        {
            bool bBreakpointSpriteStateIdx = m_mapSpriteStates.ContainsKey(strStateNameIn);
            LWSpriteState newSpriteState = new LWSpriteState(1, false);

            // always add one frame - an indexer for location in the sprite sheet
            newSpriteState.AddFrame(0, new Rectangle((int)(v2TileSizeIn.X * intXIn), (int)(v2TileSizeIn.Y * intYIn), (int)v2TileSizeIn.X, (int)v2TileSizeIn.Y));

            m_mapSpriteStates.Add(strStateNameIn, newSpriteState);

            return newSpriteState;
        }

        /// <summary>
        /// Does the same grid cut in whole pixels, but the state is always named Idle, so a second
        /// call on the same pack throws on the duplicate key.
        /// </summary>
        public LWSpriteState AddTileHelper(int intTilePxlWidth, int intTilePxlHeight, int intXIn, int intYIn)
        {
            bool bBreakpointSpriteStateIdx = m_mapSpriteStates.ContainsKey("Idle");
            LWSpriteState newSpriteState = new LWSpriteState(1, false);

            // always add one frame - an indexer for location in the sprite sheet
            newSpriteState.AddFrame(0, new Rectangle(intTilePxlWidth * intXIn, intTilePxlHeight * intYIn, intTilePxlWidth, intTilePxlHeight));

            m_mapSpriteStates.Add("Idle", newSpriteState);

            return newSpriteState;
        }

        public LWSpriteState AddAnimationState(string strStateNameIn, Rectangle rectSpriteLocIn, bool bMultidirectionalIn)
        {
            // check if this animation state is already defined ... probably error in content
            // during development
            bool bBreakpointSpriteStateIdx = m_mapSpriteStates.ContainsKey(strStateNameIn);
            // The frame count of 1 matches the single frame stored at index 0 below.
            LWSpriteState newSpriteState = new LWSpriteState(1, bMultidirectionalIn);

            // always add one frame - an indexer for location in the sprite sheet
            newSpriteState.AddFrame(0, rectSpriteLocIn);

            m_mapSpriteStates.Add(strStateNameIn, newSpriteState);

            return newSpriteState;
        }

        /// <summary>
        /// Splits a horizontal strip into frames of the given width, and integer division drops
        /// leftover pixels, so a 100-wide strip with 32-wide frames gives 3 frames.
        /// </summary>
        public LWSpriteState AddAnimationState(string strStateNameIn, Rectangle rectAnimationStripIn, Rectangle rectFrameSizeIn, bool bMultidirectionalIn)
        {
            // first parse strip based on the size of each frame ...
            //
            int intFrameCount = rectAnimationStripIn.Width / rectFrameSizeIn.Width;
            LWSpriteState newSpriteState = new LWSpriteState(intFrameCount, bMultidirectionalIn);
            int i, intXOffset, intYOffset;

            int intStop = rectAnimationStripIn.Width;
            int intInc = rectFrameSizeIn.Width;
            for (i = 0; i < intFrameCount; i++)
            {
                // Each frame steps right by one frame width from the strip's left edge, so strip X
                // 64 with 32-wide frames gives 64, 96, 128; the row and height come from the
                // strip, not the frame rect.
                intXOffset = rectAnimationStripIn.X + (rectFrameSizeIn.Width * i);
                intYOffset = rectAnimationStripIn.Y;

                Rectangle rectFrame = new Rectangle(intXOffset, intYOffset, rectFrameSizeIn.Width, rectAnimationStripIn.Height);
                newSpriteState.AddFrame(i, rectFrame);
            }

            m_mapSpriteStates.Add(strStateNameIn, newSpriteState);

            return newSpriteState;
        }

        /// <summary>
        /// An unknown state name gives Rectangle.Empty rather than throwing, so callers get a
        /// zero-size source rect.
        /// </summary>
        public Rectangle GetRectFromAnimationState(string strStateNameIn, int intFrameNumIn, int intDirectionIn)
        {
            LWSpriteState foundState = null;
            if (m_mapSpriteStates.TryGetValue(strStateNameIn, out foundState))
            {
                return foundState.GetFrame(intFrameNumIn, intDirectionIn);
            }
            else
            {
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Performs the same lookup for the state's tint frame, also falling back to
        /// Rectangle.Empty.
        /// </summary>
        public Rectangle GetTintFrameRectFromAnimationState(string strStateNameIn, int intFrameNumIn, int intDirectionIn)
        {
            bool bContainsState = m_mapSpriteStates.ContainsKey(strStateNameIn);
            if (bContainsState)
            {
                return m_mapSpriteStates[strStateNameIn].GetTintFrame(intFrameNumIn, intDirectionIn);
            }
            else
            {
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Returns 0 for an unknown state, so callers must treat zero as no such animation.
        /// </summary>
        public int GetFramesOfAnimation(string strAnimationStateIn)
        {
            bool bContainsState = m_mapSpriteStates.ContainsKey(strAnimationStateIn);

            if (bContainsState)
            {
                return m_mapSpriteStates[strAnimationStateIn].GetFrameCount();
            }
            else
            {
                return 0;  // misses, blow up?
            }
        }

        /// <summary>
        /// Reports the framerate stored on the state, or 0 when the name is absent.
        /// </summary>
        public int GetFramerateOfAnimation(string strAnimationStateIn)
        {
            LWSpriteState stateFound;
            if (m_mapSpriteStates.TryGetValue(strAnimationStateIn, out stateFound))
            {
                return stateFound.Framerate;
            }
            else
            {
                return 0;  // misses, blow up?
            }
        }

        public bool HasAnimation(string strAnimationStateIn)
        {
            return m_mapSpriteStates.ContainsKey(strAnimationStateIn);
        }

        public LWSpawnDef GetAnimationParticlesSpawnDef(string strAnimationStateIn)
        {
            bool bContainsState = m_mapSpriteStates.ContainsKey(strAnimationStateIn);
            if (bContainsState)
            {
                return m_mapSpriteStates[strAnimationStateIn].AnimationParticleSpawnDef;
            }
            else
            {
                return null;  // object has no animation in req'd state
            }
        }

        /// <summary>
        /// Marks the content as not loaded, so LoadContent must run again to pick up the new sheet.
        /// </summary>
        public void SetSpriteSheetFilename(string strinFilename)
        {
            m_strSpriteSheetFilename = strinFilename;
            m_bHasContentBeenLoaded = false;
        }

        public string GetSpriteSheetFilename()
        {
            return m_strSpriteSheetFilename;
        }

        //INITIALIZATION RELATED METHODS
        //#################################################################
        /// <summary>
        /// Loads the sprite sheet texture through the content manager.
        /// </summary>
        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager inContentManager)
        {
            // With no filename set, the texture and the loaded flag are left unchanged.
            if(m_strSpriteSheetFilename == "")  // fail out
            {
                return;
            }

            m_tex2dSpriteSheet = inContentManager.Load<Texture2D>(m_strSpriteSheetFilename);
            m_bHasContentBeenLoaded = true;
        }

        /// <summary>
        /// Reads lines after the pack's opening tag until [ENDSPRITEPACKDEF] or the end of the
        /// stream. Each line is split on '|' and its first field is looked up as a tag, while blank
        /// lines and unknown tags are skipped.
        /// </summary>
        public virtual void ParseFromStream(StreamReader streamReaderIn)
        {
            // first parse the rest of the sprite pack definition, and watch for end tag
            do
            {
                DATATAGS currTag;

                string strNewLine = streamReaderIn.ReadLine();
                if (strNewLine == "")
                {
                    continue;
                }


                string[] strSplitLine = strNewLine.Split('|');

                // Needs InitDataTags to have run first, since the map is null until then.
                if (m_mapDataTags.ContainsKey(strSplitLine[0]))
                {
                    currTag = m_mapDataTags[strSplitLine[0]];

                    if (currTag == DATATAGS.DATATAG_ID_SPRITESHEET)
                    {
                        // prolly internal name but not checking
                        m_strSpriteSheetFilename = strSplitLine[1];
                    }

                    if (currTag == DATATAGS.DATATAG_ID_SPRITESTATE)
                    {
                        string strAnimationStateIn = strSplitLine[1];
                        // Field 2 must parse as a boolean such as True or False, or Convert throws
                        // FormatException.
                        bool bMultidirectionalIn = Convert.ToBoolean(strSplitLine[2]);

                        LWSpriteState spriteState;

                        // indexes 3 thru 10 will be the collection rect, and possibly the animation rect
                        if(strSplitLine.Count() >= 11)
                        {
                            spriteState = AddAnimationState(strAnimationStateIn
                                , new Rectangle(Convert.ToInt32(strSplitLine[3]), Convert.ToInt32(strSplitLine[4]), Convert.ToInt32(strSplitLine[5]), Convert.ToInt32(strSplitLine[6]) )
                                , new Rectangle(Convert.ToInt32(strSplitLine[7]), Convert.ToInt32(strSplitLine[8]), Convert.ToInt32(strSplitLine[9]), Convert.ToInt32(strSplitLine[10]) )
                                , bMultidirectionalIn
                                );
                        }
                        else  // just a rect
                        {
                            spriteState = AddAnimationState(strAnimationStateIn
                                , new Rectangle(Convert.ToInt32(strSplitLine[3]), Convert.ToInt32(strSplitLine[4]), Convert.ToInt32(strSplitLine[5]), Convert.ToInt32(strSplitLine[6]))
                                , bMultidirectionalIn
                                );
                        }


                        // The state then reads its own following lines from the same reader, so
                        // the pack loop resumes after whatever the state consumed.
                        spriteState.ParseFromStream(streamReaderIn);
                        
                    }

                    if (currTag == DATATAGS.DATATAG_ID_END)
                    {
                        // Stops at the end tag, leaving the reader positioned just after it for
                        // the caller.
                        return;  // we're Outta Here
                    }
                }

            } while (!streamReaderIn.EndOfStream);
        }

        /// <summary>
        /// Must be called once before any ParseFromStream; calling it again replaces the map with a
        /// fresh one holding the same three tags.
        /// </summary>
        public static void InitDataTags()
        {
            m_mapDataTags = new Dictionary<string, DATATAGS>();

            m_mapDataTags.Add("[SpriteSheet]", DATATAGS.DATATAG_ID_SPRITESHEET);
            m_mapDataTags.Add("[SPRITESTATE]", DATATAGS.DATATAG_ID_SPRITESTATE);
            m_mapDataTags.Add("[ENDSPRITEPACKDEF]", DATATAGS.DATATAG_ID_END);
        }
    }
}
