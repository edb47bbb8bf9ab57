/*
 * Reads an AI motivation block from a pipe-separated text stream. InitDataTags fills the shared
 * static tag table. ParseFromStream then walks the lines until [ENDAIMOTIVATION] or the end of the
 * stream, storing the [Type] value in MotivationType and every unrecognized tag with its value in
 * the object's LWDataPool. InitDataTags must run before any parse, because the table is null until
 * then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DraroNix.AI
{
    public class LWAIMotivation
    {
        /// <summary>
        /// Shared by every instance; maps the bracketed tag text at the start of a line to the tag
        /// it stands for.
        /// </summary>
        private static Dictionary<string, DATATAGS> m_mapDataTags;
        public enum DATATAGS
        {
            DATATAG_ID_MOTIVATIONTYPE,

            DATATAG_ID_END
        }

        private string m_strInternalName;
        public string InternalName
        {
            get { return m_strInternalName; }
            set { m_strInternalName = value; }
        }

        private string m_strMotivationType;
        public string MotivationType
        {
            get { return m_strMotivationType; }
            set { m_strMotivationType = value; }
        }

        // Data pool
        private LWDataPool m_dataPool;
        public LWDataPool DataPool
        {
            get { return m_dataPool; }
        }


        public LWAIMotivation( string strInternalNameIn )
        {
            m_strInternalName = strInternalNameIn;
            m_dataPool = new LWDataPool();
        }

        public virtual void ParseFromStream( StreamReader streamReaderIn )
        {
            // A continue inside this do-while jumps to the EndOfStream test, so a stream without
            // the end tag still finishes once its lines run out.
            do
            {
                // Read and parse the next line
                string strCurLine = streamReaderIn.ReadLine();
                if( strCurLine == "" )
                {
                    continue;
                }


                // Each line is split on '|', so "[Type]|Aggressive" gives the tag in token 0 and
                // the value in token 1; any tokens after the second are ignored.
                string[] aTokens = strCurLine.Split( '|' );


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
                    // A tag with no '|' is stored with an empty value; because AddData overwrites,
                    // a repeated tag keeps only its last value.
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
                if( curTagID == DATATAGS.DATATAG_ID_MOTIVATIONTYPE )
                {
                    // Get the motivation type
                    m_strMotivationType = aTokens[1];
                }
                else if( curTagID == DATATAGS.DATATAG_ID_END )
                {
                    // ENDAIMOTIVATION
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
            m_mapDataTags = new Dictionary<string, DATATAGS>();
            m_mapDataTags.Add( "[Type]", DATATAGS.DATATAG_ID_MOTIVATIONTYPE );
            m_mapDataTags.Add( "[ENDAIMOTIVATION]", DATATAGS.DATATAG_ID_END );
        }
        
    }   // end class LWAIMotivation

}   // end namespace DraroNix.AI
