/*
 * Holds one object rule read from a pipe-delimited tag stream: a destroy-self flag and a list of
 * modifier definitions, plus a rule type that is set through its property rather than parsed.
 * ParseFromStream reads line by line until [ENDOBJECTRULE] or end of stream. Each new
 * LWModifierDef is handed the same reader, so the modifier consumes its own lines before this loop
 * resumes. The static tag table must be built with InitDataTags before any parse, since
 * ParseFromStream does not build it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DraroNix
{
    public class LWObjectRule
    {
        #region enums
        public enum DATATAGS
        {
            DATATAG_ID_MOD,
            DATATAG_ID_DESTROYSELF,
            DATATAG_ID_END
        };
        #endregion enums

        #region vars
        // template data tags that can be used
        private static Dictionary<string, DATATAGS> m_mapDataTags;

        protected string m_strRuleType;

        protected List<LWModifierDef> m_aModifiers;

        protected bool m_bDestroySelf;
        #endregion vars

        #region accessors/mutators
        public string RuleType { get { return m_strRuleType; } set { m_strRuleType = value; } }
        public bool DestroySelf { get { return m_bDestroySelf; } set { m_bDestroySelf = value; } }
        #endregion accessors/mutators

        #region constructors
        public LWObjectRule()
        {
            m_strRuleType = "";
            m_aModifiers = new List<LWModifierDef>();
            m_bDestroySelf = false;
        }
        #endregion constructors

        #region methods

        public int GetModifierCount() { return m_aModifiers.Count(); }

        /// <summary>
        /// Returns null for any index outside 0 to count minus 1 instead of throwing.
        /// </summary>
        public LWModifierDef GetModifier(int intIndexIn)
        {
            if (intIndexIn < 0 || m_aModifiers.Count() <= intIndexIn)
            {
                return null;
            }
            return m_aModifiers[intIndexIn];
        }

        public virtual void ParseFromStream(StreamReader streamReaderIn)
        {
            string strLineIn;
            string[] strLineSplit;
            do
            {
                strLineIn = streamReaderIn.ReadLine();
                if (strLineIn != "")
                {
                    // Only the first field selects the tag, and unknown tags are skipped. For
                    // example, [DestroySelf]|true sets the flag through Convert.ToBoolean.
                    strLineSplit = strLineIn.Split('|');
                    if (m_mapDataTags.ContainsKey(strLineSplit[0]))
                    {
                        DATATAGS dataTagID = m_mapDataTags[strLineSplit[0]];
                        switch (dataTagID)
                        {
                            case (DATATAGS.DATATAG_ID_MOD):
                                LWModifierDef modifier = new LWModifierDef();
                                // Modifiers are kept in file order. Because the modifier reads
                                // from the shared reader, this loop continues after the modifier's
                                // block.
                                m_aModifiers.Add(modifier);
                                modifier.ParseFromStream(streamReaderIn);
                                break;
                            case (DATATAGS.DATATAG_ID_DESTROYSELF):
                                m_bDestroySelf = System.Convert.ToBoolean(strLineSplit[1]);
                                break;
                            case (DATATAGS.DATATAG_ID_END):
                                {
                                    return;
                                }
                            default:
                                break;
                        }
                    }
                }
            } while (streamReaderIn.EndOfStream == false);
        }

        /// <summary>
        /// Builds a new dictionary each call, so calling it again replaces the previous table.
        /// </summary>
        public static void InitDataTags()
        {
	        m_mapDataTags = new Dictionary<string, DATATAGS>();
	        m_mapDataTags.Add("[MOD]", DATATAGS.DATATAG_ID_MOD);
	        m_mapDataTags.Add("[DestroySelf]", DATATAGS.DATATAG_ID_DESTROYSELF);
	        m_mapDataTags.Add("[ENDOBJECTRULE]", DATATAGS.DATATAG_ID_END);
        }
        #endregion methods

    } // end class LWObjectRule
} // end namespace
