/*
 * Keeps one shared table of AI rulesets keyed by name. Rulesets are added either one at a time
 * through CreateNewRuleset or in bulk from a pipe-delimited text file. LoadFromFile opens the file
 * through TitleContainer and hands the reader to ParseRulesetsFromStream. That method spots each
 * "[AIRULESET]|name" header and passes the same reader to the new ruleset so it can read its own
 * body. Init must run before any other member, since each one uses the dictionary Init creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DraroNix.AI;

namespace DraroNix
{
   public static class LWAIRulesetLibrary
   {
      static Dictionary<string, LWAIRuleset> m_mapAIRulesets; //Dictionary of all rulesets, keyed by ruleset name

      /// <summary>
      /// Calling this again discards every ruleset already stored.
      /// </summary>
      public static void Init()
      {
         m_mapAIRulesets = new Dictionary<string, LWAIRuleset>();
      }

      public static LWAIRuleset CreateNewRuleset(string strInternalNameIn)
      {
         LWAIRuleset rulesetNew = new LWAIRuleset(strInternalNameIn);
         // Indexer assignment, so a name already present is replaced by the new, empty ruleset
         // rather than rejected.
         m_mapAIRulesets[strInternalNameIn] = rulesetNew;
         return rulesetNew;
      }

      public static int GetRulesetCount()
      {
         return m_mapAIRulesets.Count();
      }

      public static LWAIRuleset FindRuleset(string strRulesetNameIn)
      {
         if (m_mapAIRulesets.ContainsKey(strRulesetNameIn))
            return m_mapAIRulesets[strRulesetNameIn];

         return null;
      }

      public static LWAIRuleset FindRulesetByIndex(int intIndexIn)
      {
         // Position follows the dictionary's enumeration order; an index at or past Count gives
         // null.
         if (intIndexIn < m_mapAIRulesets.Count)
            return m_mapAIRulesets.ElementAt(intIndexIn).Value;

         return null;
      }

      public static void LoadFromFile(string strFilenameIn) //Initialize and load media file from disk
      {
         using (Stream streamRuleset = TitleContainer.OpenStream(strFilenameIn)) //Create stream using filename with full path
         {
            StreamReader srdr = new StreamReader(streamRuleset);

            if (srdr != null)
               ParseRulesetsFromStream(srdr);

            streamRuleset.Close();
         }
      }

      /// <summary>
      /// Lines are split on '|'; only a first field of "[AIRULESET]" starts a ruleset, and blank
      /// lines or any other first field are skipped here.
      /// </summary>
      private static void ParseRulesetsFromStream(StreamReader streamReaderIn)
      {
         //Read file data into a list
         do
         {
            string strReadLine = streamReaderIn.ReadLine();

            if (strReadLine != null && strReadLine != "")
            {
               string[] strSplitUp = strReadLine.Split('|');
               if (strSplitUp[0] == "[AIRULESET]")
               {
                  LWAIRuleset rulesetTemp = new LWAIRuleset(strSplitUp[1]); //Initialize one of the new ruleset based on the name
                  // The same reader is passed on, so whatever lines the ruleset consumes are never
                  // seen by this loop.
                  rulesetTemp.ParseFromStream(streamReaderIn);
                  // A later header with the same name replaces the earlier ruleset, and loading
                  // never clears rulesets already present.
                  m_mapAIRulesets[strSplitUp[1]] = rulesetTemp;
               }
            }
         } while (streamReaderIn.EndOfStream == false);
      }
   }
}
