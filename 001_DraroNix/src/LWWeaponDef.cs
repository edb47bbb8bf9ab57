/*
 * Defines weapons read from a pipe-separated text stream and keeps a static registry of them by
 * internal name. Init creates that registry and the tag table. Each constructor then registers its
 * object, and FindWeaponDefByName looks definitions up. ParseFromStream fills the display name,
 * object template, icon template and reload time. For each [SPAWNDEF_ONFIRE] tag it lets an
 * LWSpawnDef read the following lines from the same reader, then adds that spawn def to the
 * on-fire list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DraroNix
{
    public class LWWeaponDef
    {
        public enum DATATAGS
        {
            DATATAG_ID_DISPLAYNAME,
            DATATAG_ID_WEAPONOBJECTTEMPLATE,
            DATATAG_ID_ICONTEMPLATE,
            DATATAG_ID_RELOADTIME,
            DATATAG_ID_SPAWNDEFONFIRE,

            DATATAG_ID_END
        }
        private static Dictionary<string, DATATAGS> m_mapDataTags;

        private string m_strInternalName;
        public string InternalName
        {
            get { return m_strInternalName; }
            set { m_strInternalName = value; }
        }
        
        private string m_strDisplayName;
        public string DisplayName
        {
            get { return m_strDisplayName; }
            set { m_strDisplayName = value; }
        }

        private string m_strWeaponObjectTemplate;
        public string WeaponObjectTemplate
        {
            get { return m_strWeaponObjectTemplate; }
            set { m_strWeaponObjectTemplate = value; }
        }

        private int m_intReloadTime;
        public int ReloadTime
        {
            get { return m_intReloadTime; }
            set { m_intReloadTime = value; }
        }

        private string m_strIconTemplate;
        public string IconTemplate
        {
            get { return m_strIconTemplate; }
            set { m_strIconTemplate = value; }
        }


        /// <summary>
        /// Filled in file order by ParseFromStream, one entry per [SPAWNDEF_ONFIRE] tag; read
        /// through the count and index methods.
        /// </summary>
        private List<LWSpawnDef> m_aSpawnDefs_OnFire;

        //
        // Static Members
        //
        private static Dictionary<string, LWWeaponDef> g_mapWeaponDefs;

        public static LWWeaponDef FindWeaponDefByName(string strNameIn)
        {
            // An unknown name returns null rather than throwing, so callers must check the result.
            if( g_mapWeaponDefs.ContainsKey( strNameIn ) )
            {
                return g_mapWeaponDefs[strNameIn];
            }
            return null;
        }

        
        /// <summary>
        /// Init must have run first, since the constructor writes itself into the static registry;
        /// a second definition with the same name takes over the entry.
        /// </summary>
        public LWWeaponDef( string strInternalNameIn )
        {
            m_strInternalName = strInternalNameIn;
            m_strDisplayName = "";
            m_strWeaponObjectTemplate = "";
            m_intReloadTime = 0;
            m_strIconTemplate = "";
            m_aSpawnDefs_OnFire = new List<LWSpawnDef>();

            // Save this as the latest reference of this name
            g_mapWeaponDefs[strInternalNameIn] = this;
        }

        public int GetSpawnDefCount_OnFire()
        {
            return m_aSpawnDefs_OnFire.Count();
        }

        public LWSpawnDef GetSpawnDefAtIndex_OnFire( int intIndexIn )
        {
            // An index at or past the count returns null; with 2 spawn defs, index 2 gives null.
            if( intIndexIn >= m_aSpawnDefs_OnFire.Count() ) 
            {
                return null;
            }

            return m_aSpawnDefs_OnFire[intIndexIn];
        }

        // 
        // Read the weapon definition data from the given stream
        //
        public virtual void ParseFromStream( StreamReader streamReaderIn )
        {
            // A continue goes to the EndOfStream test, so parsing also stops when lines run out
            // before [ENDWEAPONDEF].
            do
            {
                // Read and parse the next line
                string strCurLine = streamReaderIn.ReadLine();
                if( strCurLine == "" )
                {
                    continue;
                }


                string[] aTokens = strCurLine.Split( '|' );



                // Unlike the AI parsers, unknown tags, comment lines and lines beginning with '|'
                // are all skipped here, and nothing is kept from them.
                if( m_mapDataTags.ContainsKey( aTokens[0] ) == false )
                {
                    // Unknown tag; keep looking
                    continue;
                }
                

                DATATAGS curTagID = m_mapDataTags[aTokens[0]];
                // Values are taken from token 1, so "[DisplayName]|Blaster" sets DisplayName to
                // Blaster.
                if( curTagID == DATATAGS.DATATAG_ID_DISPLAYNAME )
                {
                    // Get the display name
                    m_strDisplayName = aTokens[1];
                }
                else if( curTagID == DATATAGS.DATATAG_ID_WEAPONOBJECTTEMPLATE )
                {
                    // Get the weapon object template
                    m_strWeaponObjectTemplate = aTokens[1];
                }
                else if( curTagID == DATATAGS.DATATAG_ID_ICONTEMPLATE )
                {
                    // Get the icon template
                    m_strIconTemplate = aTokens[1];
                }
                else if( curTagID == DATATAGS.DATATAG_ID_RELOADTIME )
                {
                    // Get the reload time
                    m_intReloadTime = Convert.ToInt32( aTokens[1] );
                }
                else if( curTagID == DATATAGS.DATATAG_ID_SPAWNDEFONFIRE ) 
                {
                    // Parse the spawn def for when this weapon fires
                    LWSpawnDef spawndef = new LWSpawnDef( "" );
                    // The nested spawn def reads from the same reader, so whatever lines it
                    // consumes are not seen by this loop; parsing resumes at the line after them.
                    spawndef.ParseFromStream( streamReaderIn );
                    m_aSpawnDefs_OnFire.Add( spawndef );
                }
                else if( curTagID == DATATAGS.DATATAG_ID_END )
                {
                    // ENDWEAPONDEF
                    break;
                }
                else
                {
                    continue;
                }

            } while( streamReaderIn.EndOfStream == false );

        }   // end ParseFromStream()


        public static void Init()
        {
            // Rebuilding both dictionaries means a second Init empties the registry of all earlier
            // weapon definitions.
            g_mapWeaponDefs = new Dictionary<string, LWWeaponDef>();

            m_mapDataTags = new Dictionary<string, DATATAGS>();
            m_mapDataTags.Add( "[DisplayName]", DATATAGS.DATATAG_ID_DISPLAYNAME );
            m_mapDataTags.Add( "[WeaponObjectTemplate]", DATATAGS.DATATAG_ID_WEAPONOBJECTTEMPLATE );
            m_mapDataTags.Add( "[IconTemplate]", DATATAGS.DATATAG_ID_ICONTEMPLATE );
            m_mapDataTags.Add( "[ReloadTime]", DATATAGS.DATATAG_ID_RELOADTIME );
            m_mapDataTags.Add( "[SPAWNDEF_ONFIRE]", DATATAGS.DATATAG_ID_SPAWNDEFONFIRE );
            m_mapDataTags.Add( "[ENDWEAPONDEF]", DATATAGS.DATATAG_ID_END );
        }

    }   // end class LWWeaponDef

}   // end namespace DraroNix
