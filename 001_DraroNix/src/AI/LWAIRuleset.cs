/*
 * Holds an enemy's AI rules in the order they were added and its motivations keyed by internal
 * name, and fills both from a pipe-delimited text stream. ParseFromStream reads lines until the
 * ruleset end tag or the end of the stream. On each rule or motivation tag it builds the object
 * and lets that object's own ParseFromStream read its block from the same reader, so control
 * returns here positioned after that block. InitDataTags must run once before any parse, because
 * the tag table is static and stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DraroNix.AI
{
	/**
	 * class containing the list of all the AI rules for an enemy
	 */
    public class LWAIRuleset
    {	
        /// <summary>
        /// Shared by every ruleset and filled only by InitDataTags, so ParseFromStream throws
        /// NullReferenceException if it runs first.
        /// </summary>
        private static Dictionary<string, DATATAGS> m_mapDataTags;


        public enum DATATAGS
        {
            DATATAG_ID_AIRULE,
            DATATAG_ID_AIMOTIVATION,            
            DATATAG_ID_END
        }


        private string m_strRulesetName;
		private List<LWAIRule> m_aAIRules;		

        private Dictionary<string, LWAIMotivation> m_mapAIMotivations;


        public string RulesetName { get { return m_strRulesetName; } set { m_strRulesetName = value; } }

		public LWAIRuleset(string strRulesetNameIn)
		{
            m_strRulesetName = strRulesetNameIn;
			m_aAIRules = new List<LWAIRule>();
            m_mapAIMotivations = new Dictionary<string, LWAIMotivation>();			
		}		

		public void AddAIRule(LWAIRule ruleIn)
		{
			m_aAIRules.Add(ruleIn);           
		}

		public int GetAIRuleCount()
		{
			return m_aAIRules.Count;
		}

		public LWAIRule GetAIRuleByIndex(int intIndexIn)
		{
			return m_aAIRules[intIndexIn];
        }

        public void AddAIMotivation(LWAIMotivation motiveIn)
        {
            // Keyed by InternalName, so a second motivation with the same name replaces the first
            // and the count does not grow.
            m_mapAIMotivations[motiveIn.InternalName] = motiveIn;
        }

        public int GetAIMotivationCount()
        {
            return m_mapAIMotivations.Count();
        }

        public LWAIMotivation GetAIMotivationFromIndex(int intIndexIn)
        {
            // Indices at or past the count return null instead of throwing.
            if (intIndexIn >= m_mapAIMotivations.Count())
            {
                return null;
            }

            // ElementAt walks the key collection on each call, so index order is the dictionary's
            // enumeration order and each lookup costs time proportional to the index.
            return m_mapAIMotivations[m_mapAIMotivations.Keys.ElementAt(intIndexIn)];
        }

        public bool HasAIMotivation(string strMotivationNameIn)
        {
            if (m_mapAIMotivations.ContainsKey(strMotivationNameIn))
            {
                return true;
            }
            return false;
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
				
				// we want to make sure no empty lines (spaces, enters, etc)
				//   are processed
				if (strLine != "")
				{
					aDelimeter = new char[1];
					aDelimeter[0] = '|';
					astrSplitLine = strLine.Split(aDelimeter);

					// ensure we're not empty's, comments, or invalid tags; we want to catch them all
					if (astrSplitLine[0] != "" && astrSplitLine[0] != "//" &&
						m_mapDataTags.ContainsKey(astrSplitLine[0]))
					{
                        DATATAGS dataTag = m_mapDataTags[astrSplitLine[0]];

						// now check for the right tags
                        if (dataTag == DATATAGS.DATATAG_ID_AIRULE)
						{
                            // The second field is the rule name; a tag line with no '|' has no
                            // field 1 and throws IndexOutOfRangeException.
                            LWAIRule newRule = new LWAIRule(astrSplitLine[1]);
                            // The rule consumes its own lines from the shared reader, so the next
                            // line read here is the first line after the rule's block.
                            newRule.ParseFromStream(streamReaderIn);
                            m_aAIRules.Add(newRule);
						}
                        else if (dataTag == DATATAGS.DATATAG_ID_AIMOTIVATION)
                        {
                            LWAIMotivation newMotive = new LWAIMotivation(astrSplitLine[1]);
                            newMotive.ParseFromStream(streamReaderIn);

                            // Same replace-on-duplicate rule as AddAIMotivation.
                            m_mapAIMotivations[newMotive.InternalName] = newMotive;
                        }
						else if (dataTag == DATATAGS.DATATAG_ID_END)
						{
							// Stops right after the end tag, leaving the reader positioned for
							// whatever the caller parses next.
							return;
						}
					}
				}                
            } while (streamReaderIn.EndOfStream == false);
        }

        public static void InitDataTags()
        {
            // Builds a fresh dictionary on each call, so calling it again does not throw on the
            // duplicate keys passed to Add.
            m_mapDataTags = new Dictionary<string, DATATAGS>();
            m_mapDataTags.Add("[AIRULE]", DATATAGS.DATATAG_ID_AIRULE);
            m_mapDataTags.Add("[AIMOTIVATION]", DATATAGS.DATATAG_ID_AIMOTIVATION);
            m_mapDataTags.Add("[ENDAIRULESET]", DATATAGS.DATATAG_ID_END);
        }
	}
}
