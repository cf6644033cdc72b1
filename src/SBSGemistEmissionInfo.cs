/*
 * Window listing the episodes of one SBS programme page. A caller sets the static EmissionTitle
 * and Url before the window opens. OnPageLoad fetches the page through SBSGemist's shared worker
 * and cuts it into item blocks with the regexes. It builds one Episode per block and shows them as
 * large icons with downloaded thumbnails. Focus and select messages put the episode description
 * into #description. A click fetches the episode page, finds the player link and plays it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using MediaPortal.Player;
using MediaPortal.GUI.Library;
using MediaPortal.Dialogs;

using Action = MediaPortal.GUI.Library.Action;

namespace MediaPortal.GUI.TVGemist
{
    public class SBSGemistEmissionInfo : GUIWindow
    {
        #region GUI Controls
        [SkinControlAttribute(50)]
        protected GUIFacadeControl facadeview = null;
        #endregion

        /// <summary>
        /// Both are read in OnPageLoad, so they must be set before the window is activated.
        /// </summary>
        public static string EmissionTitle = String.Empty;
        public static string Url = String.Empty;
        /// <summary>
        /// Rows are added in list order without sorting, so the facade index is the index into this
        /// list.
        /// </summary>
        private static List<Episode> Emissions = new List<Episode>();

        /// <summary>
        /// Lazy and single-line, so it matches from the start of the page up to the first div with
        /// class pages. Items are searched only in that part.
        /// </summary>
        private static string VideoItemContainerRegex = ".*?<div\\sclass=.pages.>";
        /// <summary>
        /// Each item runs from a div whose class starts with item to the next clearer div. The dots
        /// stand for either quote character.
        /// </summary>
        private static string VideoItemRegex = @"<div\sclass=.item.*?<div\sclass=.clearer.>";
        private static string VideoItemThumbRegex = "<img.*?src=.(?<thumb>.*?).\\salt";
        private static string VideoItemTitleRegex = "<div\\sclass=.title.>.*?<span>(?<title>.*?)</span>";
        private static string VideoItemAirTimeRegex = "<div\\sclass=.airtime.>.*?<span>(?<airtime>.*?)</span>";
        private static string VideoItemTextRegex = "<div\\sclass=.text.>.*?<span>(?<text>.*?)</span>";
        private static string VideoItemUrlRegex = "<a.*?href=.(?<url>.*?).\\sclass";
        private static string VideoRegex = @"<a\sclass=.wmv-player-holder.\shref=.(?<video>.*?).></a>";

        public override int GetID
        {
            get { return 6804; }
            set { base.GetID = value; }
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\tvgemist_sbsgemist_info.xml");
        }

        protected override void OnPageLoad()
        {
            GUIPropertyManager.SetProperty("#description", " ");
            GUIPropertyManager.SetProperty("#emissionTitle", EmissionTitle);
            LoadEmissions();
            ShowEmissions();
            base.OnPageLoad();
        }

        public override void OnAction(Action action)
        {
            if (action.wID == Action.ActionType.ACTION_PREVIOUS_MENU)
            {
                SBSGemist.xmlWorker.cancelWorker();
            }
            base.OnAction(action);
        }

        protected override void OnClicked(int controlId, GUIControl control, Action.ActionType actionType)
        {
            if (control == facadeview)
            {
                PlayEmission(Emissions[facadeview.SelectedListItemIndex]);
            }
            base.OnClicked(controlId, control, actionType);
        }

        public override bool OnMessage(GUIMessage message)
        {
            if (message.Message == GUIMessage.MessageType.GUI_MSG_ITEM_SELECT 
                || message.Message == GUIMessage.MessageType.GUI_MSG_ITEM_FOCUS)
            {
                // -1 means no row is selected, for example when the list is empty.
                if (facadeview.SelectedListItemIndex > -1)
                {
                    // A blank or whitespace-only description shows "(Geen beschrijving)" instead.
                    string desc = Emissions[facadeview.SelectedListItemIndex].description.Trim().Equals("")
                        ? "(Geen beschrijving)" : Emissions[facadeview.SelectedListItemIndex].description;
                    GUIPropertyManager.SetProperty("#description", desc);
                }
            }
            return base.OnMessage(message);
        }

        private void LoadEmissions()
        {
            Log.Info("TVGemist: Retrieving SBS Emissions");
            string host = Url.Substring(0, Url.IndexOf(".nl") + 3);
            Emissions.Clear();
            string html = SBSGemist.xmlWorker.GetUrl(Url);
            Match m = Regex.Match(html, VideoItemContainerRegex, RegexOptions.Singleline);
            // When the container is not found, m.Value is empty, so no items are listed.
            MatchCollection matches = Regex.Matches(m.Value, VideoItemRegex, RegexOptions.Singleline);

            foreach (Match match in matches)
            {
                string matchStr = match.Value;
                Match mThumb = Regex.Match(matchStr, VideoItemThumbRegex, RegexOptions.Singleline);
                Match mUrl = Regex.Match(matchStr, VideoItemUrlRegex, RegexOptions.Singleline);
                Match mTitle = Regex.Match(matchStr, VideoItemTitleRegex, RegexOptions.Singleline);
                Match mAirTime = Regex.Match(matchStr, VideoItemAirTimeRegex, RegexOptions.Singleline);
                Match mText = Regex.Match(matchStr, VideoItemTextRegex, RegexOptions.Singleline);

                // A part that does not match yields an empty string. The url and thumbnail get the
                // host prepended.
                Episode video = new Episode(mTitle.Groups["title"].Value, mText.Groups["text"].Value,
                    mAirTime.Groups["airtime"].Value, host + mUrl.Groups["url"].Value, host + mThumb.Groups["thumb"].Value);
                Emissions.Add(video);
            }
        }

        private void ShowEmissions()
        {
            facadeview.Clear();
            facadeview.View = GUIFacadeControl.ViewMode.LargeIcons;

            foreach (Episode emission in Emissions)
            {
                GUIListItem item = new GUIListItem();
                item.Label = emission.title;
                item.Label2 = emission.airtime;
                item.IconImageBig = SBSGemist.xmlWorker.DownloadImage(emission.thumb);
                facadeview.Add(item);
            }
        }

        private void PlayEmission(Episode emission)
        {
            string html = SBSGemist.xmlWorker.GetUrl(emission.url);
            Match m = Regex.Match(html, VideoRegex, RegexOptions.Singleline);
            // The link is played as found, without the host prepended.
            if (m.Groups["video"].Success)
            {
                PlayEmission(m.Groups["video"].Value);
            }
            else
            {
                GUIDialogOK dlg = (GUIDialogOK)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_OK);
                dlg.SetHeading("Stream niet gevonden");
                dlg.SetLine(1, "Het opgevraagde programma kan niet worden gestart: De stream is niet gevonden.");
                dlg.SetLine(2, "Bij voorbaat dank voor het rapporteren van deze fout op het MediaPortal Forum (Thread TVGemist plugin)");
                dlg.DoModal(GUIWindowManager.ActiveWindow);
            }
        }

        private static void PlayEmission(string url)
        {
            // When the player does not start, nothing further happens and no message is shown.
            if (g_Player.PlayAudioStream(url, true))
            {
                GUIGraphicsContext.IsFullScreenVideo = true;
                GUIWindowManager.ActivateWindow((int)GUIWindow.Window.WINDOW_FULLSCREEN_VIDEO);
            }
        }

    }
}
