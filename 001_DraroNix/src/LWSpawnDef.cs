/*
 * Describes what a spawner creates: an object template, a percent chance, a random count, an
 * optional random lifetime, a local offset, a sound, and whether the spawned object stays attached
 * to the spawner. The Calc methods turn these settings into one spawn's outcome using
 * LWRandomizer. HasBeenSpawned and RandomizeSpawnPosition are runtime settings that the file
 * methods neither read nor write. WriteToFile emits the same pipe-delimited tags that
 * ParseFromStream reads, so a block it writes can be read back, and the tag table is built lazily
 * on the first parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DraroNix
{
    // For objects that should be spawned by a superordinate object
    public class LWSpawnDef
    {
        #region enums
        public enum DATATAGS
        {
            DATATAG_ID_OBJECT_TEMPLATE,
            DATATAG_ID_LIKELIHOOD,
            DATATAG_ID_XPOS,
            DATATAG_ID_YPOS,
            DATATAG_ID_SPAWNMAX,
            DATATAG_ID_SPAWNMIN,
            DATATAG_ID_LIFETIMEMAX,
            DATATAG_ID_LIFETIMEMIN,
            DATATAG_ID_SOUNDFX,
            DATATAG_ID_ATTACHTOPARENTOBJ,
            DATATAG_ID_ENDSPAWNDEF,
            DATATAG_ID_ENDSUBOBJECT,
            DATATAG_ID_END
        };
        #endregion enums

        #region vars
        // template data tags that can be used
        private static Dictionary<string, DATATAGS> m_mapDataTags;

        // what should be spawned
        private string m_strSpawnObjTemplate;

        // what's the likeliness the object will spawn?
        // 100.0f means 100% (always spawn)
        private float m_fLikelihood;

        // where in objects' local space should it spawn?
        private int m_intXPosition;
        private int m_intYPosition;

        // multiple objects can be spawned
        private int m_intSpawnMax;
        private int m_intSpawnMin;

        // objects can be set to self-destruct a certain number of seconds after spawning
        private int m_intLifetimeMax;
        /// <summary>
        /// LWDefs.INVALID_DATA marks a lifetime bound as unset; both bounds start unset.
        /// </summary>
        private int m_intLifetimeMin;

        // or they can remain attached to the parent objects that spawned them
        private bool m_bAttachToParentObj;

        // whether it has been spawned yet or not
        private bool m_bHasBeenSpawned;

        // whether to randomize the starting placement of the spawned object, relative to the spawner
        private bool m_bRandomizeSpawnPosition;

        // sound that should play upon spawning
        private string m_strSoundFX;
        #endregion vars

        #region accessors/mutators
        public string SpawnObjTemplate { get { return m_strSpawnObjTemplate; } set { m_strSpawnObjTemplate = value; } }
        public float Likelihood { get { return m_fLikelihood; } set { m_fLikelihood = value; } }
        public int XPosition { get { return m_intXPosition; } set { m_intXPosition = value; } }
        public int YPosition { get { return m_intYPosition; } set { m_intYPosition = value; } }
        public int MaxSpawn { get { return m_intSpawnMax; } set { m_intSpawnMax = value; } }
        public int MinSpawn { get { return m_intSpawnMin; } set { m_intSpawnMin = value; } }
        public int LifetimeMax { get { return m_intLifetimeMax; } set { m_intLifetimeMax = value; } }
        public int LifetimeMin { get { return m_intLifetimeMin; } set { m_intLifetimeMin = value; } }
        public bool AttachToParentObj { get { return m_bAttachToParentObj; } }
        public bool HasBeenSpawned { get { return m_bHasBeenSpawned; } set { m_bHasBeenSpawned = value; } }
        public bool RandomizeSpawnPosition { get { return m_bRandomizeSpawnPosition; } set { m_bRandomizeSpawnPosition = value; } }
        public string SoundFX { get { return m_strSoundFX; } set { m_strSoundFX = value; } }
        #endregion accessor/mutators

        #region constructor
        public LWSpawnDef( string strTemplateNameIn)
        {
            m_strSpawnObjTemplate = strTemplateNameIn;
            // The defaults give a guaranteed single spawn with no lifetime limit and a randomized
            // position; SoundFX stays null until set.
            m_fLikelihood = 100.0f;
            m_intSpawnMax = 1;
            m_intSpawnMin = 1;
            m_intLifetimeMax = LWDefs.INVALID_DATA;
            m_intLifetimeMin = LWDefs.INVALID_DATA;
            m_bAttachToParentObj = false;
            m_bHasBeenSpawned = false;
            m_bRandomizeSpawnPosition = true;
        }
        #endregion constructor

        #region methods

        public bool CalcShouldSpawn()
        {
            // Exactly 100 skips the random draw. Otherwise a float drawn with 100 and 0 as bounds
            // must not exceed the likelihood, e.g. likelihood 25 spawns on a draw of 10 but not on
            // a draw of 40.
            if (m_fLikelihood == 100.0f)
            {
                return true;
            }

            float fLikelihoodVal = LWRandomizer.GetRandomNumber(100.0f, 0.0f);
            if (fLikelihoodVal <= m_fLikelihood)
            {
                return true;
            }
            return false;
        }

        public int CalcSpawnCount()
        {
            // The arguments are passed max first; with the defaults of 1 and 1 this gives one.
            return LWRandomizer.GetRandomNumber(m_intSpawnMax, m_intSpawnMin);
        }

        public int CalcLifetime()
        {
            // If one bound is unset, the other is returned as is, which is INVALID_DATA when both
            // are unset. For example, only LifetimeMin 5 gives 5, while bounds 3 and 8 draw a
            // value between them.
            if (m_intLifetimeMax == LWDefs.INVALID_DATA)
            {
                return m_intLifetimeMin;
            }
            if (m_intLifetimeMin == LWDefs.INVALID_DATA)
            {
                return m_intLifetimeMax;
            }
            return LWRandomizer.GetRandomNumber(m_intLifetimeMax, m_intLifetimeMin);
        }

        public virtual void ParseFromStream(StreamReader streamReaderIn)
        {
            // The static tag table is built on first use, so InitDataTags need not be called
            // separately before parsing spawn definitions.
            if (m_mapDataTags == null)
            {
                // init data tags
                InitDataTags();
            }

            string strLineIn;
            string[] strLineSplit;
            do
            {
                strLineIn = streamReaderIn.ReadLine();
                if (strLineIn != "")
                {
                    strLineSplit = strLineIn.Split('|');
                    // Unknown first fields, including the [SPAWNDEF] header that WriteToFile
                    // emits, are ignored, so parsing may start before or after that header.
                    if (m_mapDataTags.ContainsKey(strLineSplit[0]))
                    {
                        DATATAGS dataTagID = m_mapDataTags[strLineSplit[0]];
                        switch (dataTagID)
                        {
                            case (DATATAGS.DATATAG_ID_OBJECT_TEMPLATE):
                                m_strSpawnObjTemplate = strLineSplit[1];
                                break;
                            case (DATATAGS.DATATAG_ID_LIKELIHOOD):
                                m_fLikelihood = float.Parse(strLineSplit[1], CultureInfo.InvariantCulture);
                                break;
                            case (DATATAGS.DATATAG_ID_XPOS):
                                m_intXPosition = System.Convert.ToInt32(strLineSplit[1]);
                                break;
                            case (DATATAGS.DATATAG_ID_YPOS):
                                m_intYPosition = System.Convert.ToInt32(strLineSplit[1]);
                                break;
                            case (DATATAGS.DATATAG_ID_SPAWNMAX):
                                m_intSpawnMax = System.Convert.ToInt32(strLineSplit[1]);
                                break;
                            case (DATATAGS.DATATAG_ID_SPAWNMIN):
                                m_intSpawnMin = System.Convert.ToInt32(strLineSplit[1]);
                                break;
                            case (DATATAGS.DATATAG_ID_LIFETIMEMAX):
                                m_intLifetimeMax = System.Convert.ToInt32(strLineSplit[1]);
                                break;
                            case (DATATAGS.DATATAG_ID_LIFETIMEMIN):
                                m_intLifetimeMin = System.Convert.ToInt32(strLineSplit[1]);
                                break;
                            case (DATATAGS.DATATAG_ID_SOUNDFX):
                                m_strSoundFX = strLineSplit[1];
                                break;
                            case (DATATAGS.DATATAG_ID_ATTACHTOPARENTOBJ):
                                // This tag carries no value; its presence alone sets the flag, and
                                // parsing never clears it once set.
                                m_bAttachToParentObj = true;
                                break;
                            case (DATATAGS.DATATAG_ID_ENDSPAWNDEF):
                            case (DATATAGS.DATATAG_ID_ENDSUBOBJECT):
                            case (DATATAGS.DATATAG_ID_END):
                                // Any of the three end tags stops parsing, leaving the reader on
                                // the following line for the caller.
                                return;
                        }
                    }
                }
            } while (streamReaderIn.EndOfStream == false);
        }

        public void WriteToFile(StreamWriter streamWriterIn)
        {
            // A [SPAWNDEF] header and an [ENDSPAWNDEF] line bracket the block. Likelihood is
            // written with the invariant culture, matching how the parser reads it.
            streamWriterIn.WriteLine("[SPAWNDEF]");

            if (m_strSpawnObjTemplate != "")
            {
                streamWriterIn.Write("[ObjTemplate]|");
                streamWriterIn.WriteLine(m_strSpawnObjTemplate);
            }
            
            streamWriterIn.Write("[Likelihood]|");
            streamWriterIn.WriteLine(m_fLikelihood.ToString(CultureInfo.InvariantCulture));

            streamWriterIn.Write("[XPosition]|");
            streamWriterIn.WriteLine(m_intXPosition);

            streamWriterIn.Write("[YPosition]|");
            streamWriterIn.WriteLine(m_intYPosition);

            streamWriterIn.Write("[SpawnCountMax]|");
            streamWriterIn.WriteLine(m_intSpawnMax);

            streamWriterIn.Write("[SpawnCountMin]|");
            streamWriterIn.WriteLine(m_intSpawnMin);

            // Unset lifetime bounds are left out, so a block read back keeps the INVALID_DATA
            // default for them.
            if (m_intLifetimeMax != LWDefs.INVALID_DATA)
            {
                streamWriterIn.Write("[LifetimeMax]|");
                streamWriterIn.WriteLine(m_intLifetimeMax);
            }
            
            if (m_intLifetimeMin != LWDefs.INVALID_DATA)
            {
	            streamWriterIn.Write("[LifetimeMin]|");
                streamWriterIn.WriteLine(m_intLifetimeMin);
            }

            // SoundFX has no constructor default, so both null and empty mean no sound, and no
            // line is written.
            if (m_strSoundFX != null && m_strSoundFX != "")
            {
                streamWriterIn.Write("[SoundFX]|");
                streamWriterIn.WriteLine(m_strSoundFX);
            }

            if (m_bAttachToParentObj)
            {
                streamWriterIn.WriteLine("[AttachToParentObj]");
            }
            
            streamWriterIn.WriteLine("[ENDSPAWNDEF]");
        }

        public static void InitDataTags()
        {
            m_mapDataTags = new Dictionary<string, DATATAGS>();
	        m_mapDataTags.Add("[ObjTemplate]", DATATAGS.DATATAG_ID_OBJECT_TEMPLATE);
            m_mapDataTags.Add("[Likelihood]", DATATAGS.DATATAG_ID_LIKELIHOOD);
            m_mapDataTags.Add("[XPosition]", DATATAGS.DATATAG_ID_XPOS);
	        m_mapDataTags.Add("[YPosition]", DATATAGS.DATATAG_ID_YPOS);
            m_mapDataTags.Add("[SpawnCountMax]", DATATAGS.DATATAG_ID_SPAWNMAX);
	        m_mapDataTags.Add("[SpawnCountMin]", DATATAGS.DATATAG_ID_SPAWNMIN);
            m_mapDataTags.Add("[LifetimeMax]", DATATAGS.DATATAG_ID_LIFETIMEMAX);
	        m_mapDataTags.Add("[LifetimeMin]", DATATAGS.DATATAG_ID_LIFETIMEMIN);
            m_mapDataTags.Add("[SoundFX]", DATATAGS.DATATAG_ID_SOUNDFX);
	        m_mapDataTags.Add("[AttachToParentObj]", DATATAGS.DATATAG_ID_ATTACHTOPARENTOBJ);
            m_mapDataTags.Add("[ENDSUBOBJECT]", DATATAGS.DATATAG_ID_ENDSUBOBJECT); // in theory we shouldn't see this in a file, but can't hurt
	        m_mapDataTags.Add("[ENDSPAWNDEF]", DATATAGS.DATATAG_ID_ENDSPAWNDEF);
	        m_mapDataTags.Add("[END]", DATATAGS.DATATAG_ID_END);
        }
        #endregion methods

    } // end class LWSpawnDef
} // end namespace
