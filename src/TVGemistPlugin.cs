/*
 * Registers the plugin with MediaPortal: it supplies a name and description, opens
 * ConfigurationForm as its setup dialog and ties the home button to the main TVGemist window's id.
 * The plugin can always be enabled, is enabled by default and appears on the default home screen.
 */
using System;
using MediaPortal.GUI.Library;

namespace MediaPortal.GUI.TVGemist
{
    public class TVGemistPlugin : ISetupForm, IShowPlugin
    {
        #region ISetupForm Members

        public string PluginName()
        {
            return "TV Gemist";
        }
        public string Description()
        {
            return "View a missed emission";
        }
        public string Author()
        {
            return "Jan Voorbeeld/Piet Proef";
        }
        public void ShowPlugin()
        {
            ConfigurationForm form = new ConfigurationForm();
            form.ShowDialog();
        }

        public bool CanEnable()
        {
            return true;
        }
        public int GetWindowId()
        {
            return (int)MyTVGemistWindows.Ids.TVGEMIST;
        }

        public bool DefaultEnabled()
        {
            return true;
        }

        public bool HasSetup()
        {
            return true;
        }

        public bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus, out string strPictureImage)
        {
            string strBtnLabel = GUIPropertyManager.GetProperty("#name");
            // The button text comes from the #name property, falling back to PluginName when that
            // is empty; only a hover picture is given, with no button images.
            if (strBtnLabel.Equals(""))
                strBtnLabel = PluginName();
            strButtonText = strBtnLabel;
            strButtonImage = string.Empty;
            strButtonImageFocus = string.Empty;
            strPictureImage = "hover_tvgemist.png";
            return true;
        }

        public bool ShowDefaultHome()
        {
            return true;
        }

        #endregion
    }
}
