/*
 * Reads a named boolean from the "settings" section of tvgemist.xml in MediaPortal's config
 * folder, opening the file again on every call and falling back to the given default.
 */
using MediaPortal.Profile;

namespace MediaPortal.GUI.TVGemist
{
    public class GlobalSettings
    {
        public static bool getBoolSetting(string name, bool defaultValue)
        {
            using (Settings xmlreader = new MediaPortal.Profile.Settings(MediaPortal.Configuration.Config.GetFolder(MediaPortal.Configuration.Config.Dir.Config) + @"\tvgemist.xml", false))
            {
                return xmlreader.GetValueAsBool("settings", name, defaultValue);
            }
        }
    }
}
