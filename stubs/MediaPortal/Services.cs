// Stand-in for the MediaPortal host: the player, the default icons, the profile settings and the
// host's folders, written from what the plug-in calls.
using System;
using System.IO;
using System.Net;
using System.Xml;
using MediaPortal.GUI.Library;

namespace MediaPortal.Player
{
    /// <summary>
    /// Plays nothing: it asks for the stream and counts it as playing when it is there.
    /// </summary>
    public static class g_Player
    {
        /// <summary>
        /// The url last started, or null.
        /// </summary>
        public static string CurrentFile;

        public static bool PlayAudioStream(string strURL, bool isMusicVideo)
        {
            try
            {
                // MediaPortal's player starts playback, but here nothing plays and isMusicVideo is
                // ignored. Success only means the URL answered a web request, and the URL is then
                // recorded as the current file.
                using (WebResponse response = WebRequest.Create(strURL).GetResponse())
                {
                    CurrentFile = strURL;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Info("Host: cannot play '{0}': {1}", strURL, ex.Message);
                return false;
            }
        }
    }
}

namespace MediaPortal.Util
{
    public static class Utils
    {
        public static void SetDefaultIcons(GUIListItem item)
        {
            item.IconImage = item.IsFolder ? "defaultFolder.png" : "defaultVideo.png";
        }
    }
}

namespace MediaPortal.Configuration
{
    public static class Config
    {
        public enum Dir
        {
            Config,
            Thumbs,
        }

        /// <summary>
        /// The host's data folder, which holds one folder for each Dir.
        /// </summary>
        public static string DataFolder = ".";

        public static string GetFolder(Dir dir)
        {
            return Directory.CreateDirectory(Path.Combine(DataFolder, dir.ToString().ToLower())).FullName;
        }
    }
}

namespace MediaPortal.Profile
{
    /// <summary>
    /// A profile file: &lt;profile&gt;&lt;section name=".."&gt;&lt;entry name=".."&gt;value; saved on
    /// Dispose when it was changed.
    /// </summary>
    public class Settings : IDisposable
    {
        private string fileName;
        private XmlDocument document = new XmlDocument();
        private bool changed;

        /// <summary>
        /// isCached is ignored here, so each Settings reads the file anew. MediaPortal's Settings
        /// keeps the parsed file in a cache when isCached is true.
        /// </summary>
        public Settings(string fileName, bool isCached)
        {
            this.fileName = fileName;
            if (File.Exists(fileName))
            {
                document.Load(fileName);
            }
            else
            {
                document.AppendChild(document.CreateElement("profile"));
            }
        }

        public string GetValue(string section, string entry)
        {
            XmlNode node = document.DocumentElement.SelectSingleNode("section[@name=\"" + section + "\"]/entry[@name=\"" + entry + "\"]");
            return node == null ? null : node.InnerText;
        }

        public string GetValueAsString(string section, string entry, string strDefault)
        {
            return GetValue(section, entry) ?? strDefault;
        }

        public bool GetValueAsBool(string section, string entry, bool bDefault)
        {
            string value = GetValue(section, entry);
            return value == null ? bDefault : value == "yes";
        }

        private void SetValue(string section, string entry, string value)
        {
            XmlElement root = document.DocumentElement;
            XmlNode sectionNode = root.SelectSingleNode("section[@name=\"" + section + "\"]");
            if (sectionNode == null)
            {
                XmlElement element = document.CreateElement("section");
                element.SetAttribute("name", section);
                sectionNode = root.AppendChild(element);
            }
            XmlNode entryNode = sectionNode.SelectSingleNode("entry[@name=\"" + entry + "\"]");
            if (entryNode == null)
            {
                XmlElement element = document.CreateElement("entry");
                element.SetAttribute("name", entry);
                entryNode = sectionNode.AppendChild(element);
            }
            entryNode.InnerText = value;
            changed = true;
        }

        public void SetValueAsBool(string section, string entry, bool bValue)
        {
            SetValue(section, entry, bValue ? "yes" : "no");
        }

        public void Clear()
        {
            document.DocumentElement.RemoveAll();
            changed = true;
        }

        public void Dispose()
        {
            if (changed)
            {
                document.Save(fileName);
            }
        }
    }
}
