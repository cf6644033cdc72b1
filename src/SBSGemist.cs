/*
 * Lists programme series scraped from three channel index pages, plus a saved favorites list the
 * user can switch to. On page load it reads the favorites, fetches each index page through the
 * shared download worker and pulls title/url pairs out by regex. It then sorts them by title and
 * fills the facade; on leaving, favorites are written back and both lists cleared. The
 * ShowFavoritesList flag records which list the facade currently shows, so clicks and context-menu
 * actions index into Favs or Series accordingly. Choosing a row puts its title and url in static
 * members of SBSGemistEmissionInfo and opens window 6804.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using MediaPortal.Configuration;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using MediaPortal.Util;

using Action = MediaPortal.GUI.Library.Action;

namespace MediaPortal.GUI.TVGemist
{
    
    public class SBSGemist : GUIWindow
    {
        [SkinControlAttribute(50)]
        protected GUIFacadeControl facadeview = null;

        [SkinControlAttribute(2)]
        protected GUIButtonControl btnFavorites = null;

        [SkinControlAttribute(3)]
        protected GUIButtonControl btnSeries = null;

        /// <summary>
        /// Rebuilt on every page load from the scraped pages and kept sorted by title, so facade
        /// row indices map straight onto it while the series view is shown.
        /// </summary>
        List<Serie> Series = new List<Serie>();
        /// <summary>
        /// Replaced on page load by the list stored under the "sbsgemist" key and saved back under
        /// the same key when the page is destroyed.
        /// </summary>
        List<Serie> Favs = new List<Serie>();

        SerieComparer sc = new SerieComparer();

        #region Multi Channel Definitions

        // we've loaded the channel index in hand, to speed up loading time.

        static string[] Hosts = {
                                    "http://www.net5.nl", 
                                    "http://www.sbs6.nl",
                                    "http://www.veronicatv.nl",
                                };

        /// <summary>
        /// Paired by index with Hosts: each scraped relative url is prefixed with the host at the
        /// same index, so both arrays must keep the same length and order.
        /// </summary>
        static string[] MainUris = {
                                        "http://www.net5.nl/web/show/id=95681/langid=43",
                                        "http://www.sbs6.nl/web/show/id=73863/langid=43",
                                        "http://www.veronicatv.nl/web/show/id=96520/langid=43",
                                    };

        #endregion

        /// <summary>
        /// Shared static worker; backing out of the window cancels it so a running download does
        /// not keep going.
        /// </summary>
        public static XMLDownloadWorker xmlWorker = new XMLDownloadWorker();

        
        
        public override int GetID
        {
            get
            {
                return (int)MyTVGemistWindows.Ids.SBSGEMIST;
            }
            set
            {
                base.GetID = value;
            }
        }

        #region Base (Overridden) Class Methods

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\tvgemist_sbsgemist.xml");
        }

        public override void OnAction(Action action)
        {
            if (action.wID == Action.ActionType.ACTION_PREVIOUS_MENU)
                xmlWorker.cancelWorker();

            base.OnAction(action);
        }

        protected override void OnClicked(int controlId, GUIControl control, Action.ActionType actionType)
        {
            if (control == btnFavorites)
                ShowFavorites();

            if (control == btnSeries)
                ShowSeries();

            if (control == facadeview)
            {
                // Rows are added in list order, so the selected row index is used directly on
                // whichever list the flag says is showing.
                if (ShowFavoritesList)
                {
                    SBSGemistEmissionInfo.EmissionTitle = Favs[facadeview.SelectedListItemIndex].title;
                    SBSGemistEmissionInfo.Url = Favs[facadeview.SelectedListItemIndex].url;
                }
                else
                {
                    SBSGemistEmissionInfo.EmissionTitle = Series[facadeview.SelectedListItemIndex].title;
                    SBSGemistEmissionInfo.Url = Series[facadeview.SelectedListItemIndex].url;
                }

                GUIWindowManager.ActivateWindow(6804);
            }
            base.OnClicked(controlId, control, actionType);
        }

        protected override void OnPageLoad()
        {
            Favs = Favorites.LoadFavoritesXML("sbsgemist");

            Series.Clear();

            LoadSeries();

            // Sorting must happen before ShowSeries so row order matches Series order for later
            // index lookups.
            Series.Sort(sc);

            ShowSeries();

            base.OnPageLoad();
        }

        protected override void OnPageDestroy(int new_windowId)
        {
            // Saved before clearing; reversing these two lines would write an empty favorites
            // list.
            Favorites.SaveFavoritesXML("sbsgemist", Favs);
            Favs.Clear();
            Series.Clear();

            base.OnPageDestroy(new_windowId);
        }

        protected override void OnShowContextMenu()
        {
            GUIListItem item = facadeview.SelectedListItem;
            if (item == null)
                return;

            GUIDialogMenu dlg = (GUIDialogMenu)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_MENU);
            dlg.Reset();
            dlg.SetHeading("Extra Opties:");            

            if (!ShowFavoritesList)
            {
                dlg.Add("Toevoegen aan favorieten.");
            }
            else
            {
                dlg.Add("Verwijderen van favorieten.");
            }
            dlg.DoModal(GetID);

            // -1 means the dialog was closed without picking an entry.
            if (dlg.SelectedId == -1)
                return;

            // The action is chosen by label text, so these strings must match the ones added to
            // the dialog exactly.
            if (dlg.SelectedLabelText == "Toevoegen aan favorieten.")
            {
                // Only reached from the full series view, where row indices line up with the
                // sorted Series list; a Serie whose title is already in Favs is not added again.
                if (!Favs.Exists(f => f.Equals(Series[facadeview.SelectedListItemIndex])))
                {
                    Favs.Add(Series[facadeview.SelectedListItemIndex]);
                }
            }
            else if (dlg.SelectedLabelText == "Verwijderen van favorieten.")
            {
                // This entry is only offered in the favorites view, so the row index refers into
                // Favs; the facade is rebuilt afterwards so rows line up with the shortened list
                // again.
                Favs.RemoveAt(facadeview.SelectedListItemIndex);
                ShowFavorites();
            }

            base.OnShowContextMenu();
        }


        #endregion

        #region Series Stuff

        /// <summary>
        /// Cuts out the page section between the overview heading and the right-hand content div;
        /// the '.' placeholders stand in for the attribute quotes.
        /// </summary>
        static string EpisodeItemArea = @"<span>Programma\sgemist\soverzicht.*?<div\sid=.content-right.>";

        static string EpisodeItemListViewRegex = @"<a.*?href=.(?<url>.*?).\sclass=.navigation.*?>(?<title>.*?)</a>";

        /// <summary>
        /// For each title div, captures the href of the first following anchor as url and the text
        /// of the next span as title; Singleline lets these span line breaks.
        /// </summary>
        static string EpisodeItemIconViewRegex = @"<div\sclass=.title.*?<a.*?href=.(?<url>.*?).>.*?<span>(?<title>.*?)</span>";


        private void LoadSeries()
        {
            // Advanced after each call, so the three loads walk MainUris and Hosts at indices 0, 1
            // and 2 in that order.
            int mainUriIndex = 0;

            Log.Info("TVGemist: Retrieving Net5 Series");
            //first we load the index page by url
            LoadSeriesForUrl(mainUriIndex); // [SbsNet5]
            mainUriIndex++;

            Log.Info("TVGemist: Retrieving SBS6 Series");
            LoadSeriesForUrl(mainUriIndex); // [SbsSbs6]
            mainUriIndex++;

            Log.Info("TVGemist: Retrieving Veronica Series");
            LoadSeriesForUrl(mainUriIndex); // [VeronicaTV]
            mainUriIndex++;
        }

        private void LoadSeriesForUrl(int mainUriIndex)
        {
            String data = xmlWorker.GetUrl(MainUris[mainUriIndex]);

            // If the section is not found, the failed match has an empty Value, so the next search
            // finds nothing and that channel adds no series.
            Match m = Regex.Match(data, EpisodeItemArea, RegexOptions.Singleline);

            MatchCollection matches = Regex.Matches(m.Value, EpisodeItemIconViewRegex, RegexOptions.Singleline);

            foreach (Match matchItem in matches)
            {                
                // The captured url is relative, so the host at the same index is prefixed; entries
                // from all three channels go into the one Series list.
                Series.Add(new Serie(matchItem.Groups["title"].Value, Hosts[mainUriIndex] + matchItem.Groups["url"].Value)); 
            }
        }

        private void ShowSeries()
        {
            // The flag is set before the facade is refilled so later clicks index into Series.
            ShowFavoritesList = false;
            facadeview.Clear();

            facadeview.View = GUIFacadeControl.ViewMode.List;
            
            foreach (Serie serie in Series)
            {
                GUIListItem item = new GUIListItem();
                item.Label = serie.title;
                item.IsFolder = true;

                Util.Utils.SetDefaultIcons(item);

                facadeview.Add(item);
            }                        
        }

        private void ShowFavorites()
        {
            // The flag is set before refilling so clicks and the context menu index into Favs.
            ShowFavoritesList = true;
            facadeview.Clear();

            facadeview.View = GUIFacadeControl.ViewMode.List;

            foreach (Serie serie in Favs)
            {
                GUIListItem item = new GUIListItem();
                item.Label = serie.title;
                item.IsFolder = true;

                Util.Utils.SetDefaultIcons(item);

                facadeview.Add(item);
            }
        }

        bool ShowFavoritesList = false;

        #endregion

        /// <summary>
        /// Orders by title with string.CompareTo, which is culture-sensitive, so sort order follows
        /// the current culture rather than raw character codes.
        /// </summary>
        private class SerieComparer : IComparer<Serie>
        {
            public int Compare(Serie x, Serie y)
            {
                return x.title.CompareTo(y.title);
            }
        }
    }
}
