/*
 * Reads one action's settings from a line-based text stream into a named action object.
 * InitDataTags fills the static table that maps bracketed tag strings to DATATAGS values, and it
 * must run before any ParseFromStream call because parsing looks up each tag there. Each non-empty
 * line is split on '|' into a tag and a value. Recognised tags store their value and unrecognised
 * ones are skipped. The END tag stops reading, so several actions can follow one another in the
 * same stream.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.IO;

namespace DraroNix
{
    /// <summary>
    /// Represents an action which outlines which actions can be performed after a previous action. This also allows
    /// objects to nest further actions within themselves that don't use the action engine system.
    /// </summary>
    public class LWObjectAction
    {
        public enum DATATAGS
        {
            DATATAG_ID_CANPERFORMACTION,
            DATATAG_ID_ACTIONCOUNTDOWN,
            DATATAG_ID_FORCEDNEXTACTION,
            DATATAG_ID_ANIMATION,
            DATATAG_ID_END
        }
        /// <summary>
        /// Shared by every instance and null until InitDataTags runs.
        /// </summary>
        private static Dictionary<string, DATATAGS> m_mapDataTags;
        private string m_strActionName;
        /// <summary>
        /// Names of actions allowed after this one; only true is ever stored, so the presence of a
        /// key is what counts.
        /// </summary>
        private Dictionary<string, bool> m_mapActionCanBePerformed;
        private int m_intActionCountdown;
        private string m_strForcedNextAction;
        private string m_strAnimation;

        public LWObjectAction(string strNameIn)
        {
            m_strActionName = strNameIn;
            m_mapActionCanBePerformed = new Dictionary<string,bool>();
            // Stays INVALID_DATA unless the stream supplies an ActionCountdown line.
            m_intActionCountdown = LWDefs.INVALID_DATA;
            m_strForcedNextAction = "";
            m_strAnimation = "";
        }

        public virtual void ParseFromStream(StreamReader streamReaderIn)
        {
            string input;
            string[] tempData;
            DATATAGS datatagRetrieved;
            do
            {
                input = streamReaderIn.ReadLine();
                if (input != "")
                {
                    tempData = input.Split('|');

                    if (m_mapDataTags.ContainsKey(tempData[0]))
                    {
                        datatagRetrieved = m_mapDataTags[tempData[0]];
                        if (datatagRetrieved == DATATAGS.DATATAG_ID_CANPERFORMACTION)
                        {
                            // CanPerformAction may appear many times, each adding a name; a
                            // repeated name just writes true again.
                            m_mapActionCanBePerformed[tempData[1]] = true;
                        }
                        if (datatagRetrieved == DATATAGS.DATATAG_ID_ACTIONCOUNTDOWN)
                        {
                            // Convert.ToInt32 throws a FormatException if the value is not an
                            // integer.
                            m_intActionCountdown = Convert.ToInt32(tempData[1]);
                        }
                        if (datatagRetrieved == DATATAGS.DATATAG_ID_FORCEDNEXTACTION)
                        {
                            m_strForcedNextAction = tempData[1];
                        }
                        if (datatagRetrieved == DATATAGS.DATATAG_ID_ANIMATION)
                        {
                            m_strAnimation = tempData[1];
                        }
                        else if (datatagRetrieved == DATATAGS.DATATAG_ID_END)
                        {
                            // Returning here leaves the reader on the line after the END tag,
                            // ready for whatever follows in the stream.
                            return;
                        }
                    }
                }
            }
            while (streamReaderIn.EndOfStream == false);
        }

       public static void InitDataTags()
        {
            // A new dictionary is built on every call, so calling this twice does not raise
            // duplicate-key errors from Add.
            m_mapDataTags = new Dictionary<string, DATATAGS>();
            m_mapDataTags.Add("[CanPerformAction]", DATATAGS.DATATAG_ID_CANPERFORMACTION);
            m_mapDataTags.Add("[ActionCountdown]", DATATAGS.DATATAG_ID_ACTIONCOUNTDOWN);
            m_mapDataTags.Add("[ForcedNextAction]", DATATAGS.DATATAG_ID_FORCEDNEXTACTION);
            m_mapDataTags.Add("[Animation]", DATATAGS.DATATAG_ID_ANIMATION);
            m_mapDataTags.Add("[ENDACTION]", DATATAGS.DATATAG_ID_END);
        }
    }
}
