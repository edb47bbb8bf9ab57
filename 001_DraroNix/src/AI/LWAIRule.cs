/*
 * Reads an AI rule block from a pipe-separated text stream into an LWAIRule, whose logic type
 * comes from the constructor. InitDataTags builds the shared static table of the four offset tags
 * and [ENDAIRULE]. ParseFromStream then reads lines until that end tag or the end of the stream,
 * parsing offset values as floats and putting every unrecognized tag and its value into the rule's
 * LWDataPool for later lookup. InitDataTags has to run before parsing, since the table is null
 * until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;

namespace DraroNix.AI
{
    public class LWAIRule
    {
        private static Dictionary<string, DATATAGS> m_mapDataTags;
        public enum DATATAGS
        {
            DATATAG_ID_MAX_X_OFFSET,
            DATATAG_ID_MIN_X_OFFSET,
            DATATAG_ID_MAX_Y_OFFSET,
            DATATAG_ID_MIN_Y_OFFSET,
            DATATAG_ID_END
        }

        private string m_strLogicType;
        public string LogicType
        {
            get { return m_strLogicType; }
            set { m_strLogicType = value; }
        }

        private float m_fXOffsetMax;
        public float XOffsetMax
        {
            get { return m_fXOffsetMax; }
            set { m_fXOffsetMax = value; }
        }

        private float m_fXOffsetMin;
        public float XOffsetMin
        {
            get { return m_fXOffsetMin; }
            set { m_fXOffsetMin = value; }
        }

        private float m_fYOffsetMax;
        private float m_fYOffsetMin;


        // Data pool
        private LWDataPool m_dataPool;
        public LWDataPool DataPool
        {
            get { return m_dataPool; }
        }


        /// <summary>
        /// All four offsets start at 0, so an offset the stream never names stays 0.
        /// </summary>
        public LWAIRule( string strLogicTypeIn )
        {
            m_strLogicType = strLogicTypeIn;

            m_fXOffsetMax = 0.0f;
            m_fXOffsetMin = 0.0f;
            m_fYOffsetMax = 0.0f;
            m_fYOffsetMin = 0.0f;

            m_dataPool = new LWDataPool();
        }

        public virtual void ParseFromStream( StreamReader streamReaderIn )
        {
            // Continue statements here go to the EndOfStream test, so reading stops at the end of
            // the stream even when [ENDAIRULE] never appears.
            do
            {
                // Read and parse the next line
                string strCurLine = streamReaderIn.ReadLine();
                if( strCurLine == "" )
                {
                    continue;
                }


                string[] aTokens = strCurLine.Split( '|' );


                // A line beginning with '|' splits into an empty first token and is skipped like a
                // blank line.
                if( aTokens[0] == "" )
                {
                    // Blank line
                    continue;
                }
                else if( aTokens[0] == "//" )
                {
                    // Comment line
                    continue;
                }
                else if( m_mapDataTags.ContainsKey( aTokens[0] ) == false )
                {
                    // Unknown tags go to the data pool: "Priority|2" stores "2" under "Priority",
                    // a bare "Priority" stores an empty string, and a later line with the same tag
                    // overwrites the earlier value.
                    if( aTokens.Count() == 1 )
                    {
                        m_dataPool.AddData( aTokens[0], "" );
                    }
                    else
                    {
                        m_dataPool.AddData( aTokens[0], aTokens[1] );
                    }
                    continue;
                }
                

                DATATAGS curTagID = m_mapDataTags[aTokens[0]];
                // The offsets are parsed with the invariant culture, so "1.5" reads as one and a
                // half whatever the machine's locale is.
                if( curTagID == DATATAGS.DATATAG_ID_MAX_X_OFFSET )
                {
                    // Get the max x offset
                    m_fXOffsetMax = Single.Parse( aTokens[1], CultureInfo.InvariantCulture );
                }
                else if( curTagID == DATATAGS.DATATAG_ID_MIN_X_OFFSET )
                {
                    // Get the min x offset
                    m_fXOffsetMin = Single.Parse( aTokens[1], CultureInfo.InvariantCulture );
                }
                else if( curTagID == DATATAGS.DATATAG_ID_MAX_Y_OFFSET )
                {
                    // Get the max y offset
                    m_fYOffsetMax = Single.Parse( aTokens[1], CultureInfo.InvariantCulture );
                }
                else if( curTagID == DATATAGS.DATATAG_ID_MIN_Y_OFFSET )
                {
                    // Get the min y offset
                    m_fYOffsetMin = Single.Parse( aTokens[1], CultureInfo.InvariantCulture );
                }
                else if( curTagID == DATATAGS.DATATAG_ID_END )
                {
                    // ENDAIRULE
                    break;
                }
                else
                {
                    continue;
                }

            } while( streamReaderIn.EndOfStream == false );

        }   // end ParseFromStream()

        public static void InitDataTags()
        {
            // A fresh dictionary is built before the Adds, so calling this again replaces the
            // table instead of hitting duplicate keys.
            m_mapDataTags = new Dictionary<string, DATATAGS>();
            m_mapDataTags.Add( "[MaxXOffset]", DATATAGS.DATATAG_ID_MAX_X_OFFSET );
            m_mapDataTags.Add( "[MinXOffset]", DATATAGS.DATATAG_ID_MIN_X_OFFSET );
            m_mapDataTags.Add( "[MaxYOffset]", DATATAGS.DATATAG_ID_MAX_Y_OFFSET );
            m_mapDataTags.Add( "[MinYOffset]", DATATAGS.DATATAG_ID_MIN_Y_OFFSET );
            m_mapDataTags.Add( "[ENDAIRULE]", DATATAGS.DATATAG_ID_END );
        }
        
    }   // end class LWAIRule

}   // end namespace DraroNix.AI
