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
        }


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
            if (m_mapSpritePacks.ContainsKey(strNewInternalNameIn))
            {
                return null;
            }

            LWSpritePack newTemplate = new LWSpritePack(strNewInternalNameIn);
            newTemplate.SetSpriteSheetFilename(strSpriteSheetFilenameIn);

            m_mapSpritePacks[strNewInternalNameIn] = newTemplate;
            return newTemplate;
        }

        public static LWSpritePack CreateNewTileSpritePack(string strNewInternalNameIn, string strSpriteSheetFilenameIn, 
            int intTileSpanWidth,
            int intTileSpanHeight)

        {
            if (m_mapSpritePacks.ContainsKey(strNewInternalNameIn))
            {
                return null;
            }

            LWSpritePack newTemplate = new LWSpritePack(strNewInternalNameIn);
            newTemplate.SetSpriteSheetFilename(strSpriteSheetFilenameIn);

            m_mapSpritePacks[strNewInternalNameIn] = newTemplate;
            return newTemplate;
        }

        public static int GetTileSpritePackCount()
        {
            return m_mapSpritePacks.Count();
        }

        public static LWSpritePack FindTileSpritePackByIndex(int intIndexIn)
        {
            if (intIndexIn >= m_mapSpritePacks.Count())
            {
                return null;
            }

            return m_mapSpritePacks[m_mapSpritePacks.Keys.ElementAt(intIndexIn)];
        }

        public static LWSpritePack FindTileSpritePackByName(string strNameIn)
        {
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
    }
}
