/*
 * Static registry of sprite packs keyed by internal name. Tile packs and game-object packs share
 * one dictionary. Tile packs are also listed by name in creation order, so they can be fetched by
 * index. Init must run before any other member, because it is the only place that creates both
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraroNix
{
    public static class LWSpritePackLibrary
    {
        public static void Init()
        {
            m_mapSpritePacks = new Dictionary<string, LWSpritePack>();
            m_aTileSpritePackNames = new List<String>();
        }


        /// <summary>
        /// Packs added here are not entered in the tile-name list, so they can be reached by name
        /// but never through FindTileSpritePackByIndex.
        /// </summary>
        public static void AddSpritePack(LWSpritePack spritePackIn)
        {
            // Overwrite any sprite packs that already exist.
            m_mapSpritePacks[spritePackIn.GetInternalName()] = spritePackIn;
        }
        
        // Generally used for non-tile sprite packs
        public static LWSpritePack FindSpritePackByName(string strNameIn)
        {
            if (!m_mapSpritePacks.ContainsKey(strNameIn))
            {
                return null;
            }

            return m_mapSpritePacks[strNameIn];
        }

        public static LWSpritePack CreateNewGameObjectSpritePack(string strNewInternalNameIn, string strSpriteSheetFilenameIn)
        {
            // An existing name makes this return null and leaves the stored pack in place, unlike
            // AddSpritePack, which replaces it.
            if (m_mapSpritePacks.ContainsKey(strNewInternalNameIn))
            {
                return null;
            }

            LWSpritePack newSpritePack = new LWSpritePack(strNewInternalNameIn);
            newSpritePack.SetSpriteSheetFilename(strSpriteSheetFilenameIn);

            m_mapSpritePacks[strNewInternalNameIn] = newSpritePack;
            return newSpritePack;
        }

        public static LWSpritePack CreateNewTileSpritePack(string strNewInternalNameIn, string strSpriteSheetFilenameIn, 
            int intTileSpanWidth,
            int intTileSpanHeight)

        {
            if (m_mapSpritePacks.ContainsKey(strNewInternalNameIn))
            {
                return null;
            }

            LWSpritePack newSpritePack = new LWSpritePack(strNewInternalNameIn);
            newSpritePack.SetSpriteSheetFilename(strSpriteSheetFilenameIn);

            m_mapSpritePacks[strNewInternalNameIn] = newSpritePack;
            // Recording the name here is what makes the pack reachable by index; index 0 is the
            // first tile pack created.
            m_aTileSpritePackNames.Add(strNewInternalNameIn);
            return newSpritePack;
        }

        public static int GetTileSpritePackCount()
        {
            return m_aTileSpritePackNames.Count();
        }

        public static LWSpritePack FindTileSpritePackByIndex(int intIndexIn)
        {
            // An index at or past the count gives null. A negative index is not checked, so
            // callers must pass 0 or more.
            if (intIndexIn >= m_aTileSpritePackNames.Count())
            {
                return null;
            }

            return m_mapSpritePacks[m_aTileSpritePackNames[intIndexIn]];
        }

        public static LWSpritePack FindTileSpritePackByName(string strNameIn)
        {
            // All three name lookups read the same dictionary, so a name finds its pack whichever
            // kind of pack it was created as.
            if (!m_mapSpritePacks.ContainsKey(strNameIn))
            {
                return null;
            }

            return m_mapSpritePacks[strNameIn];
        }

        public static LWSpritePack FindGameObjSpritePackByName(string strNameIn)
        {
            if (!m_mapSpritePacks.ContainsKey(strNameIn))
            {
                return null;
            }

            return m_mapSpritePacks[strNameIn];
        }

        static Dictionary<String, LWSpritePack> m_mapSpritePacks;
        static List<String> m_aTileSpritePackNames;
    }
}
