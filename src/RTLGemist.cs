/*
 * A MediaPortal window that browses RTL's video menu XML. The buttons pick a root key in
 * rootXmlFiles. GetEmissions fetches a menu through the shared xmlWorker and turns each li into a
 * Serie for folders or an Episode otherwise. ShowEmissionList then sorts and shows them. Opening a
 * folder pushes its url onto urlHistory and the selection onto selectHistory, and previous-menu
 * pops both. Favourites are read on page load, saved on page destroy, and shown in place of a
 * menu. Playing tries bitrate suffixes in turn.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;
using System.Xml.XPath;
using MediaPortal.GUI.Library;
using MediaPortal.Player;
using MediaPortal.Dialogs;

using Action = MediaPortal.GUI.Library.Action;

namespace MediaPortal.GUI.TVGemist
{
    public class RTLGemist : GUIWindow
    {
        [SkinControlAttribute(50)]
        protected GUIFacadeControl facadeview = null;

        [SkinControlAttribute(2)]
        protected GUIButtonControl btnFavoriet = null;

        [SkinControlAttribute(4)]
        protected GUIButtonControl btnPrograms = null;

        [SkinControlAttribute(5)]
        protected GUIButtonControl btnSeries = null;

        [SkinControlAttribute(6)]
        protected GUIButtonControl btnFilms = null;

        /// <summary>
        /// Facade rows map by index to this list. This holds because ShowEmissionList sorts it
        /// before adding the items in the same order.
        /// </summary>
        private List<Emission> emissions = new List<Emission>();
        private List<Serie> favorites = new List<Serie>();
        /// <summary>
        /// Works as a stack paired with selectHistory. GetEmissions adds a url together with the
        /// selection index at the moment that url was loaded, and the last entry is the menu now
        /// shown.
        /// </summary>
        private StringCollection urlHistory = new StringCollection();
        private List<int> selectHistory = new List<int>();

        public static string host = "http://www.rtl.nl";
        public static EmissionComparer ec = new EmissionComparer();
        private bool viewFavorites = false;
        /// <summary>
        /// Key of the current root menu in rootXmlFiles, or empty while favourites are shown.
        /// GetEmissions uses it to tell whether it is loading a root menu.
        /// </summary>
        private string currentRoot = "";

        /// <summary>
        /// Used in two ways: appended after host for the root menus, and in LoadSerie with
        /// "/experience/media/" replaced by the series folder.
        /// </summary>
        private static string xmlroot = @"/(vm=/experience/media/)/system/video/menu";
        /// <summary>
        /// Filled in Init. Hashtable.Add rejects an existing key, so the table must be filled only
        /// once per process.
        /// </summary>
        private static Hashtable rootXmlFiles = new Hashtable();
        /// <summary>
        /// PlayEmission appends these to the play url in array order, choosing the array from the
        /// broadband setting.
        /// </summary>
        private static string[] broadband = { "/1500.wvx", "/max.wvx", "/800.wvx", "/805.wvx", "/796.wvx", "/364.wvx" };
        private static string[] smallband = { "/225.wvx", "/224.wvx", "/364.wvx", "/800.wvx", "/max.wvx" };
        /// <summary>
        /// Static, so it is shared by every instance of this window; the previous-menu action
        /// cancels its running download.
        /// </summary>
        public static XMLDownloadWorker xmlWorker = new XMLDownloadWorker();

        public class EmissionComparer : IComparer<Emission>
        {
            /// <summary>
            /// Compares lower-cased titles, so "abc" sorts before "Abd" regardless of case.
            /// </summary>
            public int Compare(Emission x, Emission y)
            {
                return x.title.ToLower().CompareTo(y.title.ToLower());
            }
        }

        public override int GetID
        {
            get { return (int)MyTVGemistWindows.Ids.RTLGEMIST; }
            set { base.GetID = value; }
        }

        public override bool Init()
        {
            GUIPropertyManager.SetProperty("#navpath", " ");
            rootXmlFiles.Add("programmas", "/videomenu.xml");
            rootXmlFiles.Add("series", "/films/rtlvideo/series/videomenu.xml");
            rootXmlFiles.Add("films", "/films/rtlvideo/videomenu.xml");
            return Load(GUIGraphicsContext.Skin + @"\tvgemist_rtlgemist.xml");
        }

        /// <summary>
        /// On previous-menu the download is cancelled first. The method then checks play, back to
        /// favourites, and up one menu level in that order. Anything else goes to the base window.
        /// </summary>
        public override void OnAction(Action action)
        {
            if (action.wID == Action.ActionType.ACTION_PREVIOUS_MENU)
            {
                xmlWorker.cancelWorker();
            }

            // An empty list, such as an empty favourites list, has no row to play.
            if (action.wID == Action.ActionType.ACTION_PLAY && facadeview.SelectedListItemIndex >= 0)
            {
                // Entries keep their raw relative url, so the full play url is built here; the
                // rows shown, favourites or a normal listing, are emissions.
                string url = GetPlayUrl(emissions[facadeview.SelectedListItemIndex].url);
                
                PlayEmission(url, 0);
                return;
            }
            else if (action.wID == Action.ActionType.ACTION_PREVIOUS_MENU && viewFavorites && urlHistory.Count == 1)
            {
                // In favourites, GetFavEmissions clears the history and opening a series adds one
                // url, so a count of 1 means one series deep. Going back rebuilds the favourites
                // list.
                GetFavEmissions();
                return;
            }
            else if (action.wID == Action.ActionType.ACTION_PREVIOUS_MENU && urlHistory.Count > 1)
            {
                // The path starts with a space, and LoadSerie appends "/" plus a title, so " /A/B"
                // becomes " /A".
                string path = GUIPropertyManager.GetProperty("#navpath");
                int lastSeperator = path.LastIndexOf("/");
                if (urlHistory.Count > 0 && lastSeperator > 0)
                {
                    GUIPropertyManager.SetProperty("#navpath", path.Remove(lastSeperator));
                }
                // The parent is loaded before the current url is removed. The parent is already in
                // urlHistory, so GetEmissions does not push it again. For example, [root, A, B]
                // loads A and ends as [root, A].
                GetEmissions(urlHistory[urlHistory.Count - 2]);
                urlHistory.RemoveAt(urlHistory.Count - 1);

                // Restores the index pushed when the menu just left was loaded, which is the row
                // in the parent that opened it.
                facadeview.SelectedListItemIndex = selectHistory[selectHistory.Count - 1];
                selectHistory.RemoveAt(selectHistory.Count - 1);
                return;
            }
            base.OnAction(action);
        }

        protected override void OnClicked(int controlId, GUIControl control, Action.ActionType actionType)
        {
            if (control == btnFavoriet)
            {
                GetFavEmissions();
            }
            else if (control == btnPrograms)
            {
                GetRootEmissions("programmas");
            }
            else if (control == btnSeries)
            {
                GetRootEmissions("series");
            }
            else if (control == btnFilms)
            {
                GetRootEmissions("films");
            }
            else if (control == facadeview)
            {
                // IsFolder was set from whether the emission is a Serie, so the cast holds.
                if (facadeview.SelectedListItem.IsFolder)
                {
                    LoadSerie((Serie)emissions[facadeview.SelectedListItemIndex]);
                }
                else
                {
                    string url = GetPlayUrl(emissions[facadeview.SelectedListItemIndex].url);
                    PlayEmission(url, 0);
                }
            }
            base.OnClicked(controlId, control, actionType);
        }

        /// <summary>
        /// Favourites are copied by reference into emissions. The history is cleared and
        /// currentRoot emptied, so GetEmissions treats later loads as non-root.
        /// </summary>
        private void GetFavEmissions()
        {
            currentRoot = "";
            GUIPropertyManager.SetProperty("#navpath", " ");
            ClearEmissionData();
            foreach (Serie serie in favorites)
            {
                emissions.Add(serie);
            }
            ShowFavoritesList();
            viewFavorites = true;
        }

        public override bool OnMessage(GUIMessage message)
        {
            return base.OnMessage(message);
        }

        /// <summary>
        /// The favourites file is read on every page load, while emissions lives on with the
        /// window. Returning to the page therefore shows the last listing instead of fetching it
        /// again.
        /// </summary>
        protected override void OnPageLoad()
        {
            favorites = Favorites.LoadFavoritesXML("rtlgemist");

            if (emissions.Count <= 0)
            {
                GetRootEmissions("programmas");
            }
            else
            {
                ShowEmissionList();
            }

            base.OnPageLoad();
        }

        protected override void OnPageDestroy(int new_windowId)
        {
            // Saved and then cleared, so the next page load starts from the file.
            Favorites.SaveFavoritesXML("rtlgemist", favorites);
            favorites.Clear();
            base.OnPageDestroy(new_windowId);
        }
        protected override void OnShowContextMenu()
        {
            GUIListItem item = this.facadeview.SelectedListItem;
            // Only folder rows (series) can be added to or removed from favourites; an empty list
            // has no row.
            if (item == null || !item.IsFolder) return;

            GUIDialogMenu dlg = (GUIDialogMenu)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_MENU);

            dlg.Reset();
            dlg.SetHeading("Extra Opties:");
            if (!viewFavorites)
            {
                dlg.Add("Toevoegen aan favorieten.");
            }
            else
            {
                dlg.Add("Verwijderen van favorieten.");
            }

            dlg.DoModal(GetID);
            if (dlg.SelectedId == -1) return;
            // The chosen action is identified by its label text, so the texts added above and
            // compared here must stay identical.
            if (dlg.SelectedLabelText == "Toevoegen aan favorieten.")
            {
                // Emission equality is by title, so a series already among the favourites is not
                // added again.
                if (!favorites.Exists(f => f.Equals(emissions[facadeview.SelectedListItemIndex])))
                {
                    favorites.Add((Serie)emissions[facadeview.SelectedListItemIndex]);
                }
            }
            if (dlg.SelectedLabelText == "Verwijderen van favorieten.")
            {
                // Removed from both lists so that after the redraw the facade rows still match
                // emissions by index.
                Serie serie = (Serie)emissions[facadeview.SelectedListItemIndex];
                favorites.Remove(serie);
                emissions.Remove(serie);
                ShowFavoritesList();
            }

            base.OnShowContextMenu();
        }

        private void GetRootEmissions(string kind)
        {
            GUIPropertyManager.SetProperty("#navpath", " ");
            // Clearing the history makes the root menu url the first entry of urlHistory.
            urlHistory.Clear();
            selectHistory.Clear();
            viewFavorites = false;
            currentRoot = kind;
            GetEmissions(host + xmlroot + rootXmlFiles[kind]);
        }

        private void LoadSerie(Serie serie)
        {
            // A series url "/soaps/gtst/videomenu.xml" gives "/soaps/gtst/", so the fetched url is
            // host + "/(vm=/soaps/gtst/)/system/video/menu" + "/soaps/gtst/videomenu.xml".
            string unqualifiedRoot = serie.url.Replace("videomenu.xml", "");
            if (GetEmissions(host + xmlroot.Replace("/experience/media/", unqualifiedRoot) + serie.url))
            {
                // The navigation path grows only when the menu actually loaded.
                GUIPropertyManager.SetProperty("#navpath", GUIPropertyManager.GetProperty("#navpath") + "/" + serie.title);
            }
        }

        /// <summary>
        /// Returns true once the menu is shown. An empty or invalid download makes XPathDocument
        /// throw an XmlException before emissions is cleared, so the previous listing stays and a
        /// dialog is shown.
        /// </summary>
        private bool GetEmissions(string xmlUrl)
        {
            String xml = xmlWorker.GetUrl(xmlUrl);
            try
            {
                XPathDocument doc = new XPathDocument(new StringReader(xml));
                XPathNavigator nav = doc.CreateNavigator();
                emissions.Clear();
                // A url already present, such as a parent reloaded on back, is not pushed a second
                // time.
                if (!urlHistory.Contains(xmlUrl))
                {
                    urlHistory.Add(xmlUrl);
                    selectHistory.Add(facadeview.SelectedListItemIndex);
                }
                bool rtlHideDrm = GlobalSettings.getBoolSetting("rtlHideDrm", false);
                XPathExpression expr;
                // The hide-DRM setting narrows only the series and films root menus. For series it
                // keeps the li whose rel matches one path. For films it selects elements by the
                // given name instead of li, so when the menu has none of them the placeholder row
                // is shown.
                if (!currentRoot.Equals(""))
                {
                    string rootUrl = host + xmlroot + rootXmlFiles[currentRoot];
                    if (xmlUrl.Equals(rootUrl) && currentRoot.Equals("series") && rtlHideDrm)
                    {
                        expr = XPathExpression.Compile("//li[@rel='/soaps/gtst/videomenu.xml']");
                    }
                    else if (xmlUrl.Equals(rootUrl) && currentRoot.Equals("films") && rtlHideDrm)
                    {
                        expr = XPathExpression.Compile("//niets_zonder_drm");
                    }
                    else
                    {
                        expr = XPathExpression.Compile("//li");
                    }
                }
                else
                {
                    expr = XPathExpression.Compile("//li");
                }
                XPathNodeIterator iterator = nav.Select(expr);
                if (iterator.Count == 0)
                {
                    // The placeholder has an empty url, which GetPlayUrl keeps empty and
                    // PlayEmission ignores, so selecting it does nothing.
                    emissions.Add(new Episode("(Geen items aangetroffen)", ""));
                }
                else
                {
                    while (iterator.MoveNext())
                    {
                        // The navigator's string value is the text of the li together with its
                        // descendants.
                        String valueStr = iterator.Current.ToString();
                        valueStr = StringUtils.MakeFirstUpper(StringUtils.ConvertString(valueStr));
                        String rel = iterator.Current.GetAttribute("rel", "");
                        String cssClass = iterator.Current.GetAttribute("class", "").Trim();
                        // Only a trimmed class of exactly "folder" makes a Serie row. Anything
                        // else becomes a playable Episode with rel as its url.
                        if (cssClass.Equals("folder"))
                        {
                            emissions.Add(new Serie(valueStr, rel));
                        }
                        else
                        {
                            emissions.Add(new Episode(valueStr, rel));
                        }
                    }
                }
                // Only a root menu gets the extra entries from the embedded list.
                if (!currentRoot.Equals(""))
                {
                    string rootUrl = host + xmlroot + rootXmlFiles[currentRoot];
                    if (xmlUrl.Equals(rootUrl))
                    {
                        emissions = ExtendEmissionsWithNewPrograms(currentRoot, emissions);
                    }
                }
                ShowEmissionList();
                return true;
            }
            catch (System.Xml.XmlException e)
            {
                Log.Info("TVGemist: Invalid xml document '" + xmlUrl + "'. Details follow.");
                Log.Info("TVGemist: Line number: " + e.LineNumber + ":");
                GUIDialogOK dlg = (GUIDialogOK)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_OK);
                dlg.SetHeading("Programma niet gevonden");
                dlg.SetLine(1, "Het opgevraagde programma kon niet worden gestart/gevonden.");
                dlg.DoModal(GUIWindowManager.ActiveWindow);
            }
            return false;
        }

        /// <summary>
        /// An empty url stays empty. Otherwise "/x/y" becomes host + "/system/video/wvx/x/y", to
        /// which PlayEmission adds a suffix.
        /// </summary>
        public static string GetPlayUrl(string url)
        {
            if (url.Equals(""))
            {
                return url;
            }
            return host + "/system/video/wvx" + url;
        }

        private void ShowFavoritesList()
        {
            viewFavorites = true;
            ShowEmissionList();
        }

        private void ShowEmissionList()
        {
            facadeview.View = GUIFacadeControl.ViewMode.List;
            facadeview.Clear();
            // Sorting happens here, before the rows are added, which keeps facade indexes and
            // emissions indexes the same.
            emissions.Sort(ec);
            foreach (Emission emission in emissions)
            {
                GUIListItem item = new GUIListItem();
                item.Label = emission.title;
                item.IsFolder = emission is Serie;
                if (item.IsFolder)
                {
                    Util.Utils.SetDefaultIcons(item);
                }
                else
                {
                    item.IconImage = "defaultVideo.png";
                }
                facadeview.Add(item);
            }
            focusFacade();
        }

        private void ShowDialog(string text)
        {
            GUIDialogOK dlg = new GUIDialogOK();
            dlg.SetHeading("Error");
            dlg.SetLine(1, text);
            dlg.DoModal(GetID);
        }

        private void ClearEmissionData()
        {
            urlHistory.Clear();
            selectHistory.Clear();
            emissions.Clear();
        }

        #region Playing the emissions

        /// <summary>
        /// Tries one suffix per call and, on failure, calls itself with the next index, so
        /// recursion goes at most one step past the array end. For example, with broadband on and
        /// rtlHiBps off it starts at index 1 ("/max.wvx") and then tries 2 to 5. After "/364.wvx"
        /// fails, index 6 is past the six entries and the not-found dialog is shown.
        /// </summary>
        private void PlayEmission(string url, int bandIndex)
        {
            if (url.Trim().Equals(""))
            {
                return;
            }
            String[] wvxExtensions;

            bool broadbandIsSelected = GlobalSettings.getBoolSetting("broadband", true);
            if (broadbandIsSelected)
            {
                wvxExtensions = broadband;
            }
            else
            {
                wvxExtensions = smallband;
            }

            // Only the first call can skip the first broadband entry, because later calls arrive
            // with a non-zero index.
            if (bandIndex == 0)
            {
                if (broadbandIsSelected && !GlobalSettings.getBoolSetting("rtlHiBps", true))
                {
                    bandIndex = 1;
                }
            }

            if (url.Equals("") || bandIndex == -1)
            {
                return;
            }

            if (bandIndex >= wvxExtensions.Length)
            {
                GUIDialogOK dlg = (GUIDialogOK)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_OK);
                dlg.SetHeading("Stream niet gevonden");
                dlg.SetLine(1, "Het opgevraagde programma kon niet worden gestart/gevonden.");
                dlg.DoModal(GUIWindowManager.ActiveWindow);
                return;
            }

            String addInfo = wvxExtensions[bandIndex];
            Log.Info("TVGemist: Playing emission: '" + url + addInfo + "'");
            if (g_Player.PlayAudioStream(url + addInfo, true))
            {
                GUIGraphicsContext.IsFullScreenVideo = true;
                GUIWindowManager.ActivateWindow((int)GUIWindow.Window.WINDOW_FULLSCREEN_VIDEO);
            }
            else
            {
                PlayEmission(url, bandIndex + 1);
            }
        }

        #endregion
        #region Helper/wrapper functions

        private void focusFacade()
        {
            // A non-empty list takes focus unless it already has it. An empty list moves focus to
            // the favourites button.
            if (facadeview.Count > 0 && !facadeview.Focus)
            {
                GUIControl.FocusControl(GUIWindowManager.ActiveWindow, facadeview.GetID);
            }
            else if (facadeview.Count == 0)
            {
                GUIControl.FocusControl(GUIWindowManager.ActiveWindow, btnFavoriet.GetID);
            }
        }

        /// <summary>
        /// Extends the list with new programs not contained in site's list
        /// </summary>
        /// <param name="kind">serie, films or programmas</param>
        /// <param name="emissions">The list with emissions</param>
        /// <returns>emissions list extended with new programs</returns>
        internal List<Emission> ExtendEmissionsWithNewPrograms(String kind, List<Emission> emissions)
        {
            try
            {
                // Each line of the embedded resource has the form "title;url". A missing resource
                // or a line without ";" throws inside the try, which logs the error and returns
                // the list with whatever was added before.
                using (StreamReader rr = new StreamReader(GetType().Assembly.GetManifestResourceStream(@"MediaPortal.GUI.TVGemist.rtl_extended.txt")))
                {
                    while (rr.Peek() >= 0)
                    {
                        string s = rr.ReadLine();
                        String[] fields = s.Split(';');
                        String valueStr = StringUtils.MakeFirstUpper(StringUtils.ConvertString(fields[0]));
                        Emission emission = new Serie(valueStr, fields[1]);
                        // Contains compares titles (Emission is IEquatable by title), so a line
                        // whose title is already listed is not added again.
                        if (!emissions.Contains(emission))
                        {
                            emissions.Add(emission);
                        }
                    }
                }
            }
            catch (Exception)
            {
                Log.Info("Error accessing resources!");
            }
            return emissions;
        }

        #endregion
    }
}
