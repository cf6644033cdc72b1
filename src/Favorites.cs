/*
 * Stores favourite series per named section in tvgemist_fav.xml in the MediaPortal config folder,
 * as a profile root holding section elements that hold named entry elements. Saving rebuilds one
 * section through SetValue and keeps the other sections of the file. Loading reads the same keys
 * back through MediaPortal's Settings reader. Entries are numbered from 0 per series, and the key
 * names written here must match the ones read back exactly.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using MediaPortal.Configuration;
using MediaPortal.GUI.Library;
using MediaPortal.Profile;

namespace MediaPortal.GUI.TVGemist
{
    static class Favorites
    {
        public static void SaveFavoritesXML(String section, List<Serie> series)
        {
            string savePath = Config.GetFolder(Config.Dir.Config);
            string path = savePath + @"\tvgemist_fav.xml";
            XmlDocument d = new XmlDocument();
            XmlElement rootElement = null;
            // An existing file is loaded first so that sections belonging to other windows survive
            // the rewrite.
            if (File.Exists(path))
            {
                d.Load(path);
                rootElement = d.DocumentElement;
            }
            if (rootElement == null)
            {
                rootElement = d.CreateElement("profile");
                d.AppendChild(rootElement);
            }
            // The whole section is dropped before writing, so a shorter list leaves no old entries
            // behind. Saving 3 series where 5 were stored would otherwise keep indexes 3 and 4,
            // which LoadFavoritesXML would read back.
            XmlNode sectionNode = rootElement.SelectSingleNode(GetSectionsPath(section));
            if (sectionNode != null)
                sectionNode.ParentNode.RemoveChild(sectionNode);

            // Indexes are written without gaps because the loader stops at the first index that
            // has no title.
            int idx = 0;
            foreach (Serie serie in series)
            {
                SetValue(d, section, "programName." + idx, serie.title);
                SetValue(d, section, "programUrl" + idx, serie.url);
                // SetValue calls ToString on its value, so a null host is skipped rather than
                // passed in.
                if (serie.host != null) SetValue(d, section, "programHost" + idx, serie.host);
                idx++;
            }

            // The file is opened with append set to false, so it is overwritten with the whole
            // document.
            using (StreamWriter output = new StreamWriter(path, false))
            {
                d.Save(output);
                output.Flush();
                output.Close();
            }
        }

        /// <summary>
        /// Reads programName.0, programName.1 and so on until a title is missing or empty. With
        /// titles at 0, 1 and 3, only the first two are loaded. Each title gets its first letter
        /// upper-cased.
        /// </summary>
        public static List<Serie> LoadFavoritesXML(String section)
        {
            List<Serie> series = new List<Serie>();
            string loadPath = Config.GetFolder(Config.Dir.Config);
            using (MediaPortal.Profile.Settings reader = new MediaPortal.Profile.Settings(loadPath + @"\tvgemist_fav.xml", false))
            {
                int idx = 0;
                bool done = false;
                while (!done)
                {
                    // Load entry if set
                    string title = reader.GetValueAsString(section, "programName." + idx, "");

                    //Cancel if no title found for serie
                    if (title.Equals(""))
                    {
                        done = true;
                        continue;
                    }

                    // Add to favorite
                    series.Add(new Serie(
                            StringUtils.MakeFirstUpper(title),
                            reader.GetValueAsString(section, "programUrl" + idx, ""),
                            reader.GetValue(section, "programHost" + idx)
                        ));

                    idx++;
                }
            }
            return series;
        }

        public static void SetValue(XmlDocument document, string section, string entry, object value)
        {
            // Value must not be null, since ToString is called on it.
            string cValue = value.ToString();
            if (document.DocumentElement == null)
            {
                XmlElement rootElement = document.CreateElement("profile");
                document.AppendChild(rootElement);
            }
            XmlElement root = document.DocumentElement;

            // Finds the section by its name attribute and creates it at the end of the root when
            // it is absent.
            XmlNode node = root.SelectSingleNode(GetSectionsPath(section));
            if (node == null)
            {
                // Now create a new section element
                XmlElement sectionElement = document.CreateElement("section");

                // Now create a new name attribute
                XmlAttribute sectionAttribute = document.CreateAttribute("name");

                // Set the value of the name attribute
                sectionAttribute.Value = section;

                // Now append the name attribute to the section element
                sectionElement.Attributes.Append(sectionAttribute);

                // Now append the section element to the root element
                node = root.AppendChild(sectionElement);
            }

            // An entry of the same name is reused, so writing a key twice keeps the last value.
            XmlNode entryNode = node.SelectSingleNode(GetEntryPath(entry));
            if (entryNode == null)
            {
                // Now create a new entry element
                XmlElement entryElement = document.CreateElement("entry");

                // Now create a new name attribute
                XmlAttribute entryAttribute = document.CreateAttribute("name");

                // Set the value of the name attribute
                entryAttribute.Value = entry;

                // Now append the name attribute to the entry element
                entryElement.Attributes.Append(entryAttribute);

                // Now append the entry element to the section element
                entryNode = node.AppendChild(entryElement);
            }
            entryNode.InnerText = cValue;
        }

        /// <summary>
        /// Names are placed inside the double-quoted XPath predicate as given, so a name must not
        /// contain a double quote.
        /// </summary>
        private static string GetSectionsPath(string section)
        {
            return "section[@name=\"" + section + "\"]";
        }

        private static string GetEntryPath(string entry) { return "entry[@name=\"" + entry + "\"]"; }
    }
}
