using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DraroNix;

namespace DraroNix
{
   /// <summary>
   /// Read from a data file by ParseFromStream, then tested with IsSatisfied against one or two
   /// objects.
   /// </summary>
   public class LWPrereq //Prereq - A condition that must be met for a certain event to trigger
   {
      private static Dictionary<string, DATATAGS> m_mapDataTags; //Mapping of data line identifiers to their data tags

      protected string m_strType; //string value that holds the type of this prereq
      protected string m_strStringValue; //string value that holds the miscellaneous string value of the prereq
      protected LWDataPool m_dataPool; //Datapool that stores any additional general data about this prereq

      public string Type { get { return m_strType; } set { m_strType = value; } }
      public string StringValue { get { return m_strStringValue; } set { m_strStringValue = value; } }
      public LWDataPool DataPool { get { return m_dataPool; } }

      public LWPrereq()
      {
         m_strType = "";
         m_strStringValue = "";
         m_dataPool = new LWDataPool();
      }

      /// <summary>
      /// Each known type checks either object1 or object2 and fails when that object is null.
      /// Animation names compare exactly. An empty or unrecognised type falls through to true, so
      /// such a prereq never blocks.
      /// </summary>
      public bool IsSatisfied(LWBasicObject object1In, LWBasicObject object2In)
      {
         //Return true if this prereq is satisfied - based on a set of int and string values specific to this prereq
         if (m_strType == "ObjectAnimationIs")
         {
            if (object1In == null)
               return false;
            return object1In.GetCurrentAnimation() == m_strStringValue;
         }
         else if (m_strType == "ObjectAnimationIsNot")
         {
            if (object1In == null)
               return false;
            return object1In.GetCurrentAnimation() != m_strStringValue;
         }
         else if (m_strType == "Object2AnimationIs")
         {
            if (object2In == null)
               return false;
            return object2In.GetCurrentAnimation() == m_strStringValue;
         }
         else if (m_strType == "Object2AnimationIsNot")
         {
            if (object2In == null)
               return false;
            return object2In.GetCurrentAnimation() != m_strStringValue;
         }
         else if (m_strType == "Object2IsInvincible")
         {
            if (object2In == null)
               return false;
            return object2In.IsInvincible();
         }
         else if (m_strType == "IsInvincible")
         {
            if (object1In == null)
               return false;
            return object1In.IsInvincible();
         }
         else if (m_strType == "IsNotInvincible")
         {
            if (object1In == null)
               return false;
            return !object1In.IsInvincible();
         }
         else if (m_strType == "IsNotInvulnerable")
         {
            if (object1In == null)
               return false;
            return !object1In.IsInvulnerable();
         }
         return true;
      }

      /// <summary>
      /// Reads lines until [ENDPREREQ] or the end of the stream, leaving the reader just past the
      /// end tag so the caller can go on with the next definition. InitDataTags must run first.
      /// Empty lines are skipped, and only the first two pieces split on '|' are used.
      /// </summary>
      public virtual void ParseFromStream(StreamReader streamReaderIn)
      {
         //Read file data into a list
         do
         {
            string strReadLine = streamReaderIn.ReadLine();

            if (strReadLine != "")
            {
               string[] strSplitUp = strReadLine.Split('|');

               //Look up the data line identifier (in the hash map)
               if (m_mapDataTags.ContainsKey(strSplitUp[0]))
               {
                  // [Type] and [StringData] must be followed by '|' and a value.
                  DATATAGS dataTag = m_mapDataTags[strSplitUp[0]];

                  //See what bucket to put the data into
                  if (dataTag == DATATAGS.DATATAG_ID_TYPE)
                     m_strType = strSplitUp[1];
                  else if (dataTag == DATATAGS.DATATAG_ID_STRINGVALUE)
                     m_strStringValue = strSplitUp[1];
                  else if (dataTag == DATATAGS.DATATAG_ID_END)
                     return; //End of this object definition. Break out of while loop now.
               }
               else
               {
                  //If the unrecognized tag is alone on its line, then make it a tag with no value
                  //and tag powers will check it by seeing if DoesGeneralDataExist returns true
                  if (strSplitUp.Count() == 1)
                     m_dataPool.AddData(strSplitUp[0], "");
                  else
                     m_dataPool.AddData(strSplitUp[0], strSplitUp[1]);
               }
            }
         } while (streamReaderIn.EndOfStream == false);
      }

      public enum DATATAGS
      {
         DATATAG_ID_TYPE = 0,
         DATATAG_ID_STRINGVALUE,
         DATATAG_ID_END
      }

      public static void InitDataTags()
      {
         // Each call builds a new dictionary, so calling this again rebuilds the map instead of
         // throwing on duplicate keys.
         m_mapDataTags = new Dictionary<string, DATATAGS>();

         //Add in the datatags and their matching ints
         m_mapDataTags.Add("[Type]", DATATAGS.DATATAG_ID_TYPE);
         m_mapDataTags.Add("[StringData]", DATATAGS.DATATAG_ID_STRINGVALUE);
         m_mapDataTags.Add("[ENDPREREQ]", DATATAGS.DATATAG_ID_END);
      }
   }
}
