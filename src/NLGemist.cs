/*
 * Browses a TV catch-up site by scraping its HTML with regular expressions and plays chosen
 * emissions in MediaPortal. On page load it fills five selector buttons from navigation blocks of
 * the site's main page and loads the saved favourites. It then shows the favourites, the last
 * series listing or a grid of featured ("must see") items. Picking a selector entry fetches
 * listing pages one by one into series; picking a list item opens the info window or, in the
 * featured grid, starts playback. Playback first resolves a stream url through session cookies, a
 * security code and the player's XML metadata. The main page body is cached in MainUrlBody until
 * the page is destroyed, and the flags ViewFavorites and ViewMustSee decide which list the
 * facade's selected index refers to.
 */
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using MediaPortal.Player;
using MediaPortal.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;

namespace MediaPortal.GUI.TVGemist
{
    public class NLGemist : GUIWindow
    {
        #region enums, structs

        /// <summary>
        /// Label and target url of one navigation entry. navItems holds them in the same order as
        /// the sub items of the matching selector button, so that button's SelectedItem indexes
        /// navItems directly.
        /// </summary>
        private class NavigationItem
        {
            public string name;
            public string url;

            public NavigationItem(string name, string url)
            {
                this.name = name;
                this.url = url;
            }

            public override string ToString()
            {
                return "name: " + this.name + ", url: " + this.url;
            }
        }

        #endregion

        #region variables

        /// <summary>
        /// Lijst met geselecteerde series
        /// </summary>
        private List<Serie> series = new List<Serie>();

        /// <summary>
        /// DeFavorietenlijst met geselecteerde series.
        /// </summary>
        private List<Serie> favorites = new List<Serie>();

        /// <summary>
        /// De mogelijke navigatie items
        /// </summary>
        private List<NavigationItem> navItems = new List<NavigationItem>();

        /// <summary>
        /// De body van de httprequest voor de hoofdpagina van nlgemist
        /// </summary>
        private string MainUrlBody = string.Empty;


        public static bool debugMode = false;
        /// <summary>
        /// True while the facade shows favorites. Facade indexes then refer to favorites; otherwise
        /// they refer to series.
        /// </summary>
        private bool ViewFavorites = false;
        /// <summary>
        /// True while the facade shows the featured grid built by ShowMustSee. In that view a click
        /// plays the entry at once, and focus changes publish views, rating and plot as skin
        /// properties.
        /// </summary>
        private bool ViewMustSee = false;

        /// <summary>
        /// Shared by the instance methods and the static GetPlayUrl, and cancelled when the user
        /// leaves with ACTION_PREVIOUS_MENU.
        /// </summary>
        public static NLGemistDownloadWorker worker = new NLGemistDownloadWorker();

        /// <summary>
        /// Prefix for the relative urls that the scraping code captures from listing pages and the
        /// main page.
        /// </summary>
        public static string host = "http://www.uitzendinggemist.nl/";
        public static string playerUrl = "http://player.omroep.nl/";
        /// <summary>
        /// Requested with the emission's query string appended; the worker extracts the security
        /// code from the response.
        /// </summary>
        public static string securityCodeUrl = "http://player.omroep.nl/js/initialization.js.php";
        /// <summary>
        /// GetPlayUrl appends the emission's query string and the md5 security code to this to
        /// fetch the stream metadata XML.
        /// </summary>
        public static string xmlFile = playerUrl + "xml/metaplayer.xml.php";
        /// <summary>
        /// Navigation ids whose entries are link lists inside a div. GetNav sends every other id to
        /// GetSelectNav, which reads select options.
        /// </summary>
        public static string[] linkNavs = new string[] { "nav_letter", "nav_dag", "nav_net" };

        /// <summary>
        /// Captures the digits of an option's value as url and the option text up to the next
        /// '&lt;' as name; each single '.' matches the quote character.
        /// </summary>
        static string navSelectItemRegex = "value=.(?<url>\\d*).*?.>(?<name>.*?)<";
        /// <summary>
        /// Captures a link's href as url and its text up to the next '&lt;' as name.
        /// </summary>
        static string navLinkItemRegex = "href=.(?<url>.*?).>(?<name>.*?)<";

        /// <summary>
        /// Cuts out the listing block between its opening and closing comment markers; with
        /// Singleline the lazy match stops at the first closing marker.
        /// </summary>
        static string seriesTableRegex = "<!-- selectie block -->.*?<!--// selectie block -->";
        /// <summary>
        /// Per series, this captures the title link (url, name) and the next link into the player
        /// (lasturl), which is the latest emission.
        /// </summary>
        static string seriesTableSerieRegex = "title.\\shref=.(?<url>.*?).>(?<name>.*?)<.*?><a\\shref=.(?<lasturl>http://player.*?).target";

        /// <summary>
        /// Greedy, so the match runs from the first occurrence of the marker text to the last
        /// closing marker on the page.
        /// </summary>
        static string mustSeeRegex = "moet\\sje\\szien.*moet\\sje\\szien\\s-->";
        static string mustSeePlotRegex = "margin:5px..>(?<plot>.*?)<";
        static string mustSeeRatingRegex = "Waardering:\\s(?<rating>.*?)\\s";
        static string mustSeeWatchedRegex = "bekeken\\s<span>(?<watched>.*?)\\s";
        static string mustSeePlayUrlRegex = "(?<playurl>http://player.*?).\\starget";
        static string mustSeeEmissionDataRegex = "<a\\shref=.(?<url2>.*?).\\sclass=.title.*?img\\ssrc=.(?<image>.*?.png).*?class=.title.>(?<name>.*?)</a>";
        /// <summary>
        /// The parts are joined in the order they appear in each featured item: views, rating,
        /// title link with image, plot and play link. A match needs all five in that order, and
        /// Singleline lets each .*? cross line breaks.
        /// </summary>
        static string mustSeeEmissionRegex = mustSeeWatchedRegex + ".*?" + mustSeeRatingRegex + ".*?" + mustSeeEmissionDataRegex + ".*?" + mustSeePlotRegex + ".*?" + mustSeePlayUrlRegex;

        #region SkinControls

        /// <summary>
        /// The fields are bound to the controls with these ids in the skin file that Init loads.
        /// </summary>
        [SkinControlAttribute(50)]
        protected GUIFacadeControl facadeview = null;
        [SkinControlAttribute(2)]
        protected GUIButtonControl btnFavoriet = null;
        [SkinControlAttribute(3)]
        protected GUISelectButtonControl btnTitel = null;
        [SkinControlAttribute(4)]
        protected GUISelectButtonControl btnDag = null;
        [SkinControlAttribute(5)]
        protected GUISelectButtonControl btnZender = null;
        [SkinControlAttribute(6)]
        protected GUISelectButtonControl btnOmroep = null;
        [SkinControlAttribute(7)]
        protected GUISelectButtonControl btnRubriek = null;
        [SkinControlAttribute(8)]
        protected GUIButtonControl btnMoetJeZien = null;
        /// <summary>
        /// This control, textBox and lblBekeken form the detail group that ShowGroep shows only in
        /// the featured view.
        /// </summary>
        [SkinControlAttribute(11)]
        protected GUIImageList imgList = null;
        [SkinControlAttribute(12)]
        protected GUITextScrollUpControl textBox = null;
        [SkinControlAttribute(13)]
        protected GUILabelControl lblBekeken = null;

        #endregion

        #endregion

        #region Overrides

        public override int GetID
        {
            // This id is the one the TVGemist window activates for this site.
            get { return (int)MyTVGemistWindows.Ids.UITZENDINGGEMIST; }
            set { base.GetID = value; }
        }

        public override bool Init()
        {
            // Loads the window layout from the current skin folder; the result tells MediaPortal
            // whether loading succeeded.
            return Load(GUIGraphicsContext.Skin + @"\tvgemist_uitzendinggemist.xml");
        }

        #endregion

        #region public functions

        public override void OnAction(MediaPortal.GUI.Library.Action action)
        {
            // OK pressed on any control other than the list and the favourites and featured
            // buttons moves focus to the list. The method then returns before base.OnAction, so
            // the action goes no further.
            if (action.wID == MediaPortal.GUI.Library.Action.ActionType.ACTION_SELECT_ITEM &&
                !facadeview.Focus &&
                !btnFavoriet.Focus &&
                !btnMoetJeZien.Focus)
            {
                focusFacade();
                return;
            }
            else if (action.wID == MediaPortal.GUI.Library.Action.ActionType.ACTION_PLAY && facadeview.Focus)
            {
                // The Play key on the list resolves and plays the latest emission of the selected
                // entry, taken from whichever list is shown.
                string castUrl;
                if (ViewFavorites)
                {
                    castUrl = GetPlayUrl(favorites[facadeview.SelectedListItemIndex].lastEmissionUrl);
                }
                else
                {
                    castUrl = GetPlayUrl(series[facadeview.SelectedListItemIndex].lastEmissionUrl);
                }

                PlayEmission(castUrl);
            }
            else if (action.wID == MediaPortal.GUI.Library.Action.ActionType.ACTION_PREVIOUS_MENU)
            {
                // Leaving the window cancels pending worker downloads; the action is still passed
                // to the base class below.
                worker.cancelWorker();
            }

            base.OnAction(action);
        }

        /// <summary>
        /// Handles clicks on the navigation buttons and the list
        /// </summary>
        /// <param name="controlId">The id of the clicked control</param>
        /// <param name="control">The clicked control</param>
        /// <param name="actionType">What initiated the click</param>
        protected override void OnClicked(int controlId, GUIControl control, MediaPortal.GUI.Library.Action.ActionType actionType)
        {
            // A negative SelectedItem means nothing is selected, so the click is ignored,
            // including the base handling.
            if (control.SelectedItem < 0)
                return;

            if (control == btnFavoriet)
            {
                // Switching to favourites does not fetch anything; it redraws the list that was
                // loaded in OnPageLoad.
                ViewFavorites = true;
                ViewMustSee = false;
                ShowList(favorites);
            }

            if (control == btnTitel)
            {
                ViewMustSee = false;
                // Each selector re-scrapes its own navigation block so that navItems matches the
                // button's sub items again, then loads every listing page for the chosen entry.
                // For example, the third sub item of btnDag uses navItems[2].url.
                GetLinkNav("nav_letter");
                GetEmissions(navItems[btnTitel.SelectedItem].url);
            }

            if (control == btnDag)
            {
                ViewMustSee = false;
                GetLinkNav("nav_dag");
                GetEmissions(navItems[btnDag.SelectedItem].url);
            }

            if (control == btnZender)
            {
                ViewMustSee = false;
                GetLinkNav("nav_net");
                GetEmissions(navItems[btnZender.SelectedItem].url);
            }

            if (control == btnOmroep)
            {
                ViewMustSee = false;
                GetSelectNav("omroep");
                GetEmissions(navItems[btnOmroep.SelectedItem].url);
            }

            if (control == btnRubriek)
            {
                ViewMustSee = false;
                GetSelectNav("genre");
                GetEmissions(navItems[btnRubriek.SelectedItem].url);
            }

            if (control == btnMoetJeZien)
            {
                // ShowMustSee sets both view flags itself.
                ShowMustSee();
            }

            if (control == facadeview)
            {
                // Handle favorites
                if (ViewFavorites)
                {
                    // Stores the series page url in NLGemistEmissionInfo.Url before the info
                    // window is activated.
                    NLGemistEmissionInfo.Url = favorites[facadeview.SelectedListItemIndex].url;
                    GUIWindowManager.ActivateWindow((int)MyTVGemistWindows.Ids.UITZENDINGGEMIST_INFO);
                }
                else if (ViewMustSee)
                {
                    //Play
                    string castUrl = GetPlayUrl(series[facadeview.SelectedListItemIndex].lastEmissionUrl);
                    // In the featured view a click plays the entry's stored player link directly
                    // instead of opening the info window.
                    PlayEmission(castUrl);
                }
                else
                {
                    // Handle regulars
                    NLGemistEmissionInfo.Url = series[facadeview.SelectedListItemIndex].url;
                    GUIWindowManager.ActivateWindow((int)MyTVGemistWindows.Ids.UITZENDINGGEMIST_INFO);
                }
            }

            base.OnClicked(controlId, control, actionType);

            // After a button click, focus stays on that button and the list is marked unfocused.
            if (control != facadeview)
            {
                GUIControl.FocusControl(GUIWindowManager.ActiveWindow, control.GetID);
                facadeview.Focus = false;
            }
        }

        /// <summary>
        /// Update selected serie with data from the Mustsee list.
        /// </summary>
        public override bool OnMessage(GUIMessage message)
        {
            switch (message.Message)
            {
                case GUIMessage.MessageType.GUI_MSG_ITEM_SELECT:
                case GUIMessage.MessageType.GUI_MSG_ITEM_FOCUS:
                    // A negative index means the list has no selection, so no properties are set.
                    if (facadeview.SelectedListItemIndex < 0)
                        break;

                    // Only featured entries carry views, rating and plot. They are published as
                    // #votes, #rating and #plot, and the image list and label are dimmed.
                    if (ViewMustSee == true)
                    {
                        GUIPropertyManager.SetProperty("#votes", series[facadeview.SelectedListItemIndex].watched);
                        // Concatenation formats the halved rating with the current culture's
                        // number format.
                        GUIPropertyManager.SetProperty("#rating", "" + series[facadeview.SelectedListItemIndex].rating);
                        GUIPropertyManager.SetProperty("#plot", series[facadeview.SelectedListItemIndex].plot);
                        imgList.Dimmed = true;
                        lblBekeken.Dimmed = true;
                    }
                    break;
            }
            
            return base.OnMessage(message);
        }

        protected override void OnPageLoad()
        {
            // The first GetNav call fetches the main page into MainUrlBody, which OnPageDestroy
            // emptied. The other four reuse that body, so the page is requested only once for all
            // five selectors.
            ShowGroep(false);
            GetNav("nav_letter", btnTitel);
            GetNav("nav_dag", btnDag);
            GetNav("nav_net", btnZender);
            GetNav("omroep", btnOmroep);
            GetNav("genre", btnRubriek);

            // Replaces the in-memory list with the stored favourites; OnPageDestroy saves the list
            // and clears it.
            favorites = Favorites.LoadFavoritesXML("nlgemist");

            // Restores the previous view. Favourites come first; next comes the last series
            // listing if it is non-empty and was not the featured grid; otherwise the featured
            // grid is rebuilt. series is not cleared on destroy, so returning from the info window
            // shows the same listing.
            if (ViewFavorites)
            {
                ViewFavorites = true;
                ShowList(favorites);
            }
            else if (series.Count > 0 && !ViewMustSee)
            {
                ShowList(series);
            }
            else
            {
                ShowMustSee();
            }

            base.OnPageLoad();
        }

        /// <summary>
        /// Clean up window-variables.
        /// </summary>
        protected override void OnPageDestroy(int new_windowId)
        {
            // Emptying the cache makes the next page load fetch the main page again.
            MainUrlBody = string.Empty;

            // Favourites are written out before the list is cleared, and OnPageLoad reads them
            // back.
            Favorites.SaveFavoritesXML("nlgemist", favorites);
            favorites.Clear();
            
            base.OnPageDestroy(new_windowId);
        }

        protected override void OnShowContextMenu()
        {
            // No menu is offered in the featured view or when the list has no selected item.
            if (ViewMustSee)
                return;

            GUIListItem selectedItem = facadeview.SelectedListItem;
            if (selectedItem == null)
                return;

            GUIDialogMenu dlg = (GUIDialogMenu)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_MENU);

            dlg.Reset();
            dlg.SetHeading("Extra Opties:");

            // Only one option is offered, depending on the view. The choice is recognised by its
            // label text, so these strings must equal the ones compared below.
            if (!ViewFavorites) dlg.Add("Toevoegen aan favorieten.");
            if (ViewFavorites) dlg.Add("Verwijderen van favorieten.");

            dlg.DoModal(this.GetID);

            // SelectedId is -1 when the dialog is dismissed without a choice.
            if (dlg.SelectedId == -1)
            {
                return;
            }

            if (dlg.SelectedLabelText == "Toevoegen aan favorieten.")
            {
                // Emission equality is by title, so a series already among the favourites is not
                // added again.
                if (!favorites.Exists(f => f.Equals(series[facadeview.SelectedListItemIndex])))
                {
                    favorites.Add(series[facadeview.SelectedListItemIndex]);
                }
            }

            if (dlg.SelectedLabelText == "Verwijderen van favorieten.")
            {
                // In the favourites view the selected index is an index into favorites, so that
                // entry is removed and the list redrawn. Adding needs no redraw because favorites
                // is not on screen then.
                favorites.RemoveAt(facadeview.SelectedListItemIndex);
                ShowList(favorites);
            }

            base.OnShowContextMenu();
        }
        #endregion

        /// <summary>
        /// Looks for the emissions on the webpage
        /// </summary>
        /// <param name="url">a string containing the url</param>
        private void GetEmissions(string url)
        {
            // Fetches pages by appending "&pgNum=1", "&pgNum=2" and so on until a page yields no
            // series. For example, two filled pages followed by an empty third cost three
            // requests. This also leaves the favourites view.
            series.Clear();
            ViewFavorites = false;

            int pgNum = 1;
            bool found = true;
            while (found == true)
            {
                found = (_GetEmissions(url + "&pgNum=" + pgNum++) > 0);
            }

            ShowList(series);
        }

        private int _GetEmissions(string url)
        {
            // Fetches one page, cuts out the listing block, adds a Serie for each match and
            // returns the number added. Without the block, Match.Value is empty, so the count is 0
            // and paging stops.
            string UrlBody = worker.GetUrl(url);

            int seriesCount = 0;

            Match seriesTableMatch = Regex.Match(UrlBody, seriesTableRegex, RegexOptions.Singleline);
            MatchCollection seriesTableSerieMatches = Regex.Matches(seriesTableMatch.Value, seriesTableSerieRegex, RegexOptions.Singleline);

            string seriesName, seriesUrl, seriesLastUrl;
            if ((seriesCount = seriesTableSerieMatches.Count) > 0)
            {
                foreach (Match m in seriesTableSerieMatches)
                {
                    seriesName = m.Groups["name"].Value;
                    seriesName = StringUtils.ConvertString(seriesName);

                    // The captured series url is relative and gets the host prefix; lasturl is
                    // captured as an absolute player link and is kept as it is.
                    seriesUrl = host + m.Groups["url"].Value;
                    seriesUrl = StringUtils.ConvertString(seriesUrl);
                    seriesLastUrl = m.Groups["lasturl"].Value;
                    seriesLastUrl = StringUtils.ConvertString(seriesLastUrl);

                    series.Add(new Serie(seriesName, seriesUrl, seriesLastUrl, null));
                }
            }

            return seriesCount;
        }

        /// <summary>
        /// Retrieve a playable http url for an emission
        /// </summary>
        /// <param name="url">The url of the emission on the player site</param>
        /// <returns></returns>
        public static string GetPlayUrl(string url)
        {
            // Stays empty when there is no security code, the metadata is not valid XML or no
            // stream matches; callers pass the result to PlayEmission either way.
            string playUrl = "";

            //open page
            //get security code
            //make security code
            //make url
            //retrieve url
            //parse result

            

            string qs = url.Substring(url.IndexOf('?'));
            // qs runs from the '?' onwards, including it, and is reused for the cookie request,
            // the security code request and this metadata request.
            url = xmlFile + qs;

            //Set Session cookies
            worker.setSessionCookies(playerUrl + qs);

            //Get and set security code
            string securityCode = worker.GetNLGemistSecurityCode(securityCodeUrl + qs);

            // Without a code the metadata is not requested; a dialog is shown and the empty url is
            // returned.
            if (!String.IsNullOrEmpty(securityCode))
            {
                // The security code is sent as the md5 query parameter.
                string UrlBody = worker.GetUrl(url + "&md5=" + securityCode);

                try
                {
                    // A malformed response throws XmlException, which is caught below and leaves
                    // playUrl empty.
                    XPathDocument document = new XPathDocument(new StringReader(UrlBody));
                    XPathNavigator navigator = document.CreateNavigator();

                    //check GUI settings
                    XPathExpression expression;
                    // The broadband setting, true unless configured otherwise, picks bb over sb
                    // quality; both choices require the wmv format.
                    if (GlobalSettings.getBoolSetting("broadband", true))
                    {
                        //Kies de bb-stream als de Broadband optie aan staat.
                        expression = XPathExpression.Compile("//streams/stream[@compressie_kwaliteit='bb' and @compressie_formaat='wmv']");
                    }
                    else
                    {
                        //Kies de sb-stream als de Broadband optie uit staat.
                        expression = XPathExpression.Compile("//streams/stream[@compressie_kwaliteit='sb' and @compressie_formaat='wmv']");
                    }

                    // Takes the first matching stream element; its Value is the element's text
                    // content.
                    XPathNavigator node = navigator.SelectSingleNode(expression);

                    // Metadata without a stream of the chosen quality leaves the url empty.
                    if (node != null)
                    {
                        playUrl = node.Value;
                    }
                }
                catch (XmlException e)
                {
                    // The parse failure is only logged with the request url and line number; the
                    // caller still gets an empty url.
                    Log.Info("TVGemist: XML error for url '" + url + "'. Details follow.");
                    Log.Info("TVGemist: Line number: " + e.LineNumber + ":");
                    Log.Info(e.StackTrace);
                }
            }
            else
            {
                // The modal dialog is opened on the active window, so it also works when
                // GetPlayUrl is called from another window.
                GUIDialogOK dialog = (GUIDialogOK)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_OK);
                dialog.SetHeading("Beveiligingscode niet gevonden");
                dialog.SetLine(1, "Het opgevraagde programma kan niet worden gestart: Toegang tot stream informatie geweigerd");
                dialog.SetLine(2, "Bij voorbaat dank voor het rapporteren van "
                          + "deze fout op het MediaPortal Forum (Thread TVGemist plugin)");
                dialog.DoModal(GUIWindowManager.ActiveWindow);
            }

            return playUrl;
        }

        /// <summary>
        /// Shows the given list of series
        /// </summary>
        private void ShowList(List<Serie> seriesList)
        {
            // Rows are added in list order, so facade index i is seriesList[i]. ViewFavorites is
            // not changed here; the callers set it.
            ViewMustSee = false;

            ShowGroep(false);

            facadeview.View = GUIFacadeControl.ViewMode.List;
            facadeview.Clear();

            GUIListItem item;
            foreach (Serie serie in seriesList)
            {
                item = new GUIListItem();
                item.Label = serie.title;
                item.IsFolder = true;
                Util.Utils.SetDefaultIcons(item);
                facadeview.Add(item);
            }
        }

        /// <summary>
        /// Cuts from the element whose id matches search up to the first &lt;/select&gt; and turns
        /// each option into an entry. For example, genre option value 12 becomes host +
        /// "/index.php/selectie?searchitem=genre&amp;genre=12".
        /// </summary>
        private void GetSelectNav(string search)
        {
            navItems.Clear();

            // The main page is fetched only when nothing is cached.
            if (MainUrlBody == string.Empty)
            {
                MainUrlBody = worker.GetUrl(host);
            }

            Match match = Regex.Match(MainUrlBody, "id=." + search + ".*?</select>", RegexOptions.Singleline);
            string html = match.Value;

            MatchCollection items = Regex.Matches(html, navSelectItemRegex, RegexOptions.Singleline);
            foreach (Match item in items)
            {
                navItems.Add(new NavigationItem(item.Groups["name"].Value,
                    host + "/index.php/selectie?searchitem=" + search + "&" + search + "=" + item.Groups["url"].Value));
            }
            // Drops the first option, the "choose" entry; a page without the select has none.
            if (navItems.Count > 0)
                navItems.RemoveAt(0);
        }

        /// <summary>
        /// Cuts from the element whose id matches search up to the first &lt;/div&gt;; each link's
        /// href is appended to host.
        /// </summary>
        private void GetLinkNav(string search)
        {
            navItems.Clear();

            if (MainUrlBody == string.Empty)
            {
                MainUrlBody = worker.GetUrl(host);
            }

            Match match = Regex.Match(MainUrlBody, "id=." + search + ".*?</div>", RegexOptions.Singleline);
            string html = match.Value;

            MatchCollection items = Regex.Matches(html, navLinkItemRegex, RegexOptions.Singleline);
            foreach (Match item in items)
            {
                navItems.Add(new NavigationItem(item.Groups["name"].Value, host + item.Groups["url"].Value));
            }
        }

        /// <summary>
        /// Fills navItems by link or select scraping, then replaces the button's sub items with
        /// their names in the same order and clears its selection.
        /// </summary>
        private void GetNav(string search, GUISelectButtonControl btn)
        {
            if (Array.IndexOf(linkNavs, search) >= 0)
            {
                GetLinkNav(search);
            }
            else
            {
                GetSelectNav(search);
            }

            btn.Clear();
            btn.Selected = false;
            foreach (NavigationItem item in navItems)
            {
                btn.AddSubItem(item.name);
            }
        }

        private void ShowDialog(string text)
        {
            GUIDialogOK dlgOk = new GUIDialogOK();
            dlgOk.SetHeading("Error");
            dlgOk.SetLine(1, text);
            dlgOk.DoModal(this.GetID);
        }

        /// <summary>
        /// Reuses series for the featured entries, so the click, focus and Play handlers index
        /// series in this view too. The playback link is stored per entry and read back as
        /// lastEmissionUrl.
        /// </summary>
        private void ShowMustSee()
        {
            ViewFavorites = false;
            ViewMustSee = true;

            // The previous listing is discarded, so after leaving the featured view a page load
            // shows the featured grid again unless favourites are chosen.
            series.Clear();

            facadeview.View = GUIFacadeControl.ViewMode.LargeIcons;
            facadeview.Clear();

            if (MainUrlBody == string.Empty)
            {
                MainUrlBody = worker.GetUrl(host);
            }

            Match match = Regex.Match(MainUrlBody, mustSeeRegex, RegexOptions.Singleline);
            string html = match.Value;

            MatchCollection items = Regex.Matches(html, mustSeeEmissionRegex, RegexOptions.Singleline);
            string name, image, url2, playUrl, plot, rating, watched;
            double ratingDouble;
            foreach (Match item in items)
            {
                name = item.Groups["name"].Value;
                name = StringUtils.ConvertString(name);

                image = item.Groups["image"].Value;
                image = StringUtils.ConvertString(image);

                url2 = host + item.Groups["url2"].Value;
                url2 = StringUtils.ConvertString(url2);

                playUrl = item.Groups["playurl"].Value;
                playUrl = StringUtils.ConvertString(playUrl);

                plot = item.Groups["plot"].Value;
                plot = StringUtils.ConvertString(plot);

                rating = item.Groups["rating"].Value;
                // TryParse with the invariant culture expects '.' as the decimal separator, so
                // "7.5" parses to 7.5.
                Double.TryParse(rating, NumberStyles.Float, CultureInfo.InvariantCulture, out ratingDouble);
                // Site rating out of 10 halved; 7 becomes 3.5. An unparsable rating gives 0.
                ratingDouble = ratingDouble / 2; // Omrekenen naar /5 in stappen van 0.5

                watched = item.Groups["watched"].Value;

                series.Add(new Serie(name, url2, playUrl, plot, ratingDouble, watched, image));
            }

            GUIListItem item2;
            foreach (Serie s in series)
            {
                item2 = new GUIListItem();
                item2.Label = s.title;
                // Each entry's image goes through worker.DownloadImage, and its return value
                // becomes the big icon, one image per entry in list order.
                item2.IconImageBig = worker.DownloadImage(s.image);
                facadeview.Add(item2);
            }
            
            // The detail group is shown only after the grid is filled; focus then moves to the
            // grid.
            ShowGroep(true);

            focusFacade();
        }

        /// <summary>
        /// Show or hide the grouped
        /// </summary>
        /// <param name="show"></param>
        private void ShowGroep(Boolean show)
        {
            // The image list, text box and watched label are always shown or hidden together.
            imgList.Visible = show;
            textBox.Visible = show;
            lblBekeken.Visible = show;
        }

        private void focusFacade()
        {
            // A filled, unfocused list takes focus. An empty list sends focus to the favourites
            // button so it never rests on an empty list; a filled, focused list is left as it is.
            if (facadeview.Count > 0 && !facadeview.Focus)
            {
                GUIControl.FocusControl(GUIWindowManager.ActiveWindow, facadeview.GetID);
                facadeview.Focus = true;
                return;
            }

            if (facadeview.Count == 0)
            {
                GUIControl.FocusControl(GUIWindowManager.ActiveWindow, btnFavoriet.GetID);
                facadeview.Focus = false;
            }
        }

        public static void PlayEmission(string url)
        {
            // Starts the url as a stream through g_Player.PlayAudioStream and switches to the
            // fullscreen video window only when that returns true; a failure shows nothing.
            if (g_Player.PlayAudioStream(url, true))
            {
                GUIGraphicsContext.IsFullScreenVideo = true;
                GUIWindowManager.ActivateWindow((int)GUIWindow.Window.WINDOW_FULLSCREEN_VIDEO);
            }
        }
    }
}
