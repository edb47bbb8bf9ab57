/*
 * Keeps one shared, name-keyed table of object templates for the whole game, filled either one at
 * a time or by parsing a text file of tagged blocks. Init must run first, because every other
 * method uses the dictionary it creates. Loading opens the file through the title container and
 * hands a reader to the parser. Each template then reads its own block from that same reader.
 * Lookups are by name or by position in the dictionary's enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace DraroNix
{
    // This is a statically defined template library by design.
    public static class LWObjectTemplateLibrary
    {
        /// <summary>
        /// Holds templates by internal name, and a later entry with the same name replaces the
        /// earlier one.
        /// </summary>
        private static Dictionary<string, LWObjectTemplate> m_mapTemplates;
        public static void Init()
        {
            m_mapTemplates = new Dictionary<string, LWObjectTemplate>();
        }

        /// <summary>
        /// The new template is stored under its name before being returned, so it can be filled in
        /// after this call.
        /// </summary>
        public static LWObjectTemplate CreateNewTemplate(string strInternalNameIn)
        {
            LWObjectTemplate Template = new LWObjectTemplate(strInternalNameIn);
            m_mapTemplates[strInternalNameIn] = Template;

            return Template;
        }

        public static int GetTemplateCount()
        {
            return m_mapTemplates.Count();
        }

        public static LWObjectTemplate FindTemplate(string strTemplateNameIn)
        {
            if (m_mapTemplates.ContainsKey(strTemplateNameIn) == true)
            {
                return m_mapTemplates[strTemplateNameIn];
            }

            return null;
        }

        /// <summary>
        /// The position follows the dictionary's key enumeration order, and an index at or past
        /// Count gives null.
        /// </summary>
        public static LWObjectTemplate FindTemplateByIndex(int intIndexIn)
        {
            if (intIndexIn < m_mapTemplates.Count)
            {
                return m_mapTemplates[m_mapTemplates.Keys.ElementAt(intIndexIn)];
            }

            return null;
        }

        public static void LoadTemplatesFromFile(string strFilenameIn)
        {   
            using (Stream streamIn = TitleContainer.OpenStream(strFilenameIn))
            {
                // Parse out teh templates
                StreamReader Reader = new StreamReader(streamIn);
                if (Reader != null)
                {
                    ParseTemplatesFromStream(Reader);
                }

                // Cleanup the stream
                streamIn.Close();
            }
        }        


        /////    Private functions
        private static void ParseTemplatesFromStream(StreamReader streamReaderIn)
        {
            // A do-while reads at least one line, even from an empty stream.
            do
            {
                // Read the next string
                string line = streamReaderIn.ReadLine();
                
                // Blank lines are skipped, and lines whose first token matches neither tag are
                // ignored.
                if (line != null && line != "")
                {
                    string[] tokens = line.Split('|');
                    // A header line looks like TAG|name, and the template's ParseFromStream then
                    // reads its body lines from the same reader, so the loop resumes after them.
                    if (tokens[0] == "[OBJECT_TEMPLATE]")
                    {
                        LWObjectTemplate template = new LWObjectTemplate(tokens[1]);
                        template.ParseFromStream(streamReaderIn);

                        m_mapTemplates[tokens[1]] = template;
                    }

                    else if (tokens[0] == "[WEAPONDEF]")
                    {
                        // The weapon definition consumes its lines here, but it is not added to
                        // the template map.
                        LWWeaponDef weaponDef = new LWWeaponDef(tokens[1]);
                        weaponDef.ParseFromStream(streamReaderIn);
                    }
                }
                // While we're not at the end of the file, look for the next template to parse
            }while(streamReaderIn.EndOfStream == false);
        }
    }
}
