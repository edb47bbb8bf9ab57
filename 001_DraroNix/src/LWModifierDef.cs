/*
 * Reads one modifier definition from a line-based text stream in which each line is a tag, a '|'
 * and a value. Known tags fill the action, string, numeric and apply-to-hit-object fields. The
 * spawn, prereq and nested-modifier tags hand the same reader to a child parser, which consumes
 * the lines that follow. Unrecognised tags are kept as raw pairs for GetData and DoesDataExist.
 * InitDataTags must run before any ParseFromStream, because the shared tag map is null until then;
 * ArePrereqsSatisfied later tests the parsed prereqs against two objects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;

namespace DraroNix
{
    public class LWModifierDef
    {
        /// <summary>
        /// Each value pairs with exactly one tag string registered in InitDataTags; DATATAG_ID_END
        /// stops parsing.
        /// </summary>
        public enum DATATAGS
        {
            DATATAG_ID_ACTION,
            DATATAG_ID_STRINGVALUE,
            DATATAG_ID_NUMERICVALUE,
            DATATAG_ID_APPLYTOHITOBJECT,
            DATATAG_ID_SPAWNDEF,
            DATATAG_ID_NESTEDMODIFIERDEF,
            DATATAG_ID_PREREQ,
            DATATAG_ID_END,
        };

        /// <summary>
        /// Shared by every instance and left null until InitDataTags runs, so parsing earlier
        /// throws a NullReferenceException at the ContainsKey lookup.
        /// </summary>
        static Dictionary<string, DATATAGS> m_mapDataTags;

        //action to take (ie "SINK")
        protected string m_strAction;
        //string value
        protected string m_strStringValue;
        //numeric value
        protected int m_intNumericValue;
        //does this modifier apply to only the hit object (true) or the hit object and what it's sitting on (false)?
        protected bool m_bApplyToHitObject;

        //preqreqs to apply this modifier
        protected List<LWPrereq> m_aPrereqs;

        //list of modifiers to apply if this modifier is applied
        protected List<LWModifierDef> m_aNestedModifiers;
        //list of spawn definitions to apply if this modifier is applied
        protected List<LWSpawnDef> m_aSpawnDefs;

        //key-value pairs associating data tags with raw data
        protected Dictionary<string, string> m_mapData;

        #region accessors/mutators
        public string Action
        {
            get { return (m_strAction); }
            set { m_strAction = value; }
        }

        public string StringValue
        {
            get { return (m_strStringValue); }
            set { m_strStringValue = value; }
        }

        public int NumericValue
        {
            get { return (m_intNumericValue); }
            set { m_intNumericValue = value; }
        }

        public bool ApplyToHitObject
        {
            get { return (m_bApplyToHitObject); }
            set { m_bApplyToHitObject = value; }
        }
        #endregion

        /// <summary>
        /// Starts with empty strings, zero, false and empty lists, so the count getters return 0
        /// before any parsing.
        /// </summary>
        public LWModifierDef()
        {
            m_strAction = "";
            m_strStringValue = "";
            m_intNumericValue = 0;
            m_bApplyToHitObject = false;
            m_aSpawnDefs = new List<LWSpawnDef> ();
            m_aPrereqs = new List <LWPrereq> ();
            m_aNestedModifiers = new List<LWModifierDef>();
            m_mapData = new Dictionary<string, string> ();
        }

        /// <summary>
        /// A repeated tag overwrites the earlier value, so the last occurrence wins.
        /// </summary>
        public void AddData(string strTagIn, string strDataIn)
        {
            m_mapData[strTagIn] = strDataIn;
        }

        /// <summary>
        /// A null tag returns an empty string, but a tag that was never stored throws
        /// KeyNotFoundException, so callers check DoesDataExist first.
        /// </summary>
        public string GetData(string strTagIn)
        {
            if (strTagIn == null)
            {
                return ("");
            }
            return (m_mapData[strTagIn]);
        }

        public bool DoesDataExist(string strTagIn)
        {
            return (m_mapData.ContainsKey(strTagIn));
        }

        /// <summary>
        /// Every prereq must pass; the loop stops at the first failure, and an empty list returns
        /// true.
        /// </summary>
        public bool ArePrereqsSatisfied(LWBasicObject object1In, LWBasicObject object2In)
        {
            for (int n = 0; n < m_aPrereqs.Count(); ++n)
            {
                if (m_aPrereqs[n].IsSatisfied(object1In, object2In) == false)
                {
                    return (false);
                }
            }

            return (true);
        }

        public int GetSpawnDefCount()
        {
            return (m_aSpawnDefs.Count());
        }

        /// <summary>
        /// Valid indexes run from 0 to GetSpawnDefCount() - 1; anything else makes the List indexer
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public LWSpawnDef GetSpawnDefAtIndex(int intIndexIn)
        {
            return (m_aSpawnDefs[intIndexIn]);
        }

        public int GetNestedModifierCount()
        {
            return (m_aNestedModifiers.Count());
        }

        public LWModifierDef GetNestedModifierAtIndex(int intIndexIn)
        {
            return (m_aNestedModifiers[intIndexIn]);
        }

        /// <summary>
        /// Example: the lines "[Action]|SINK", "[NumericData]|3" and "[ENDMOD]" set Action to
        /// "SINK" and NumericValue to 3, then return. An unknown line "Foo|bar" stores Foo as
        /// "bar", and a bare "Foo" stores an empty string. Only the first two '|' segments are
        /// used, so "a|b|c" stores "b".
        /// </summary>
        public virtual void ParseFromStream(StreamReader streamReaderIn)
        {
            //while not at the end of the file
            do
            {
                //read the current line
                string curLine = streamReaderIn.ReadLine();

                //if the current line was not a blank line
                if (curLine != "")
                {
                    //separate the key and the value...
                    string[] strSplitUp = curLine.Split('|');

                    //if key was not found in our recognized tags
                    if (m_mapDataTags.ContainsKey(strSplitUp[0]) == false)
                    {
                       
                        //if there was no data associated with the tag
                        if (strSplitUp.Count() == 1)
                        {
                            //store the tag regardless
                            AddData(strSplitUp[0], "");
                        }
                        else
                        {
                            //otherwise add it as a new section
                            AddData(strSplitUp[0], strSplitUp[1]);
                        }

                            // Inside a do-while, continue jumps straight to the EndOfStream test
                            // rather than to the top of the body.
                            continue;
                    }

                    //determine which tag it is
                    var dataTag = m_mapDataTags[strSplitUp[0]];
                    // Every value tag reads strSplitUp[1], so its line must carry a '|' followed
                    // by a value.
                    switch (dataTag)
                    {
                        //DATATAG_ID_ACTION
                        case DATATAGS.DATATAG_ID_ACTION:
                            m_strAction = strSplitUp[1];
                            break;

                        //DATATAG_ID_NUMERICVALUE 
                        case DATATAGS.DATATAG_ID_NUMERICVALUE:
                            // Example: "[NumericData]|12" yields 12, while non-numeric text makes
                            // Convert.ToInt32 throw FormatException.
                            m_intNumericValue = Convert.ToInt32(strSplitUp[1]);
                            break;

                        //DATATAG_ID_STRINGVALUE
                        case DATATAGS.DATATAG_ID_STRINGVALUE:
                            m_strStringValue = strSplitUp[1];
                            break;

                        //DATATAG_ID_APPLYTOHITOBJECT
                        case DATATAGS.DATATAG_ID_APPLYTOHITOBJECT:
                            // Convert.ToBoolean accepts "true" or "false" in any letter case; any
                            // other text throws FormatException.
                            m_bApplyToHitObject = Convert.ToBoolean(strSplitUp[1]);
                            break;

                        //DATATAG_ID_SPAWNDEF
                        case DATATAGS.DATATAG_ID_SPAWNDEF:
                            // The child reads the following lines from this same reader, and once
                            // it returns this loop continues with whatever line comes next.
                            LWSpawnDef spawndefCur = new LWSpawnDef ("");
                            spawndefCur.ParseFromStream (streamReaderIn);
                            m_aSpawnDefs.Add (spawndefCur);
                            break;

                        //DATATAG_ID_PREREQ
                        case DATATAGS.DATATAG_ID_PREREQ:
                            LWPrereq prereqCur = new LWPrereq ();
                            prereqCur.ParseFromStream (streamReaderIn);
                            m_aPrereqs.Add (prereqCur);
                            break;

                        //DATATAG_ID_NESTEDMODIFIERDEF
                        case DATATAGS.DATATAG_ID_NESTEDMODIFIERDEF:
                            // This recurses. An inner "[ENDMOD]" returns only from the inner call,
                            // so the outer modifier keeps parsing its own remaining lines.
                            LWModifierDef modifierCur = new LWModifierDef ();
                            modifierCur.ParseFromStream (streamReaderIn);
                            m_aNestedModifiers.Add (modifierCur);
                            break;

                        // Returning here leaves the lines after "[ENDMOD]" unread, so the caller
                        // resumes on them.
                        case DATATAGS.DATATAG_ID_END:
                            return;
                    }
                }
            } while (streamReaderIn.EndOfStream == false);
        }

        /// <summary>
        /// Each call builds a fresh map, so calling again just replaces it. Tags are matched
        /// exactly, including brackets and letter case.
        /// </summary>
        static public void InitDataTags()
        {
            m_mapDataTags = new Dictionary<string, DATATAGS>();
            m_mapDataTags.Add("[Action]", DATATAGS.DATATAG_ID_ACTION);
            m_mapDataTags.Add("[StringData]", DATATAGS.DATATAG_ID_STRINGVALUE);
            m_mapDataTags.Add("[NumericData]", DATATAGS.DATATAG_ID_NUMERICVALUE);
            m_mapDataTags.Add("[ApplyToHitObject]", DATATAGS.DATATAG_ID_APPLYTOHITOBJECT);
            m_mapDataTags.Add("[SPAWNDEF]", DATATAGS.DATATAG_ID_SPAWNDEF);
            m_mapDataTags.Add("[MOD]", DATATAGS.DATATAG_ID_NESTEDMODIFIERDEF);
            m_mapDataTags.Add("[PREREQ]", DATATAGS.DATATAG_ID_PREREQ);
            m_mapDataTags.Add("[ENDMOD]", DATATAGS.DATATAG_ID_END);
        }
    }
}
