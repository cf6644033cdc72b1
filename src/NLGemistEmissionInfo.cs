/*
 * Shows the episodes of one series in a MediaPortal window. On page load, GetInfo downloads the
 * page at the static Url through NLGemist.worker and scrapes the series details into GUI
 * properties. It then fills Episodes from the first page and, when that page signals more, from
 * numbered follow-up pages. Showlist adds one list item per episode in the same order. Focus
 * changes publish the selected episode's rating and description, and a click turns its url into a
 * play url and starts playback.
 */
namespace MediaPortal.GUI.TVGemist
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text.RegularExpressions;

	using MediaPortal.GUI.Library;
	using MediaPortal.Player;
    using MediaPortal.Profile;

	public class NLGemistEmissionInfo : GUIWindow
	{
		[SkinControlAttribute(10)]
		protected GUIListControl listview = null;

		[SkinControlAttribute(3)]
		protected GUIImage image = null;

		public override int GetID
		{
			get { return (int)MyTVGemistWindows.Ids.UITZENDINGGEMIST_INFO; }
			set{ base.GetID = value; }
		}

        /// <summary>
        /// OnPageLoad reads this, so it has to hold the series page address before the window
        /// loads.
        /// </summary>
        public static String Url = String.Empty;

        /// <summary>
        /// Kept in the same order as the list items Showlist adds, so
        /// listview.SelectedListItemIndex indexes it directly.
        /// </summary>
        List<Episode> Episodes = new List<Episode>();

		public override bool Init()
		{
			return Load(GUIGraphicsContext.Skin + @"\tvgemist_uitzendinggemist_info.xml");
		}

		protected override void OnPageLoad()
		{   
			//First get the informatie page about the chosen serie
			GetInfo(Url);

			//Time to show the episodes
			Showlist();
            base.OnPageLoad();
		}

        protected override void OnPageDestroy(int new_windowId)
        {
            GUIPropertyManager.SetProperty("#title", " ");
            // When the window closes, this replaces the downloaded series image with the skin
            // background and blanks the title with a single space.
            image.FileName = GUIGraphicsContext.Skin + @"\media\background.png";
            base.OnPageDestroy(new_windowId);
        }

        public override void OnAction(MediaPortal.GUI.Library.Action action)
        {
            if (action.wID == MediaPortal.GUI.Library.Action.ActionType.ACTION_PREVIOUS_MENU)
            {
                //need to cancel possible download thread
                NLGemist.worker.cancelWorker();
            }
            base.OnAction(action);
        }

		protected override void OnClicked(int controlId, GUIControl control, MediaPortal.GUI.Library.Action.ActionType actionType)
		{
			if (control == listview)
			{
				String url = NLGemist.GetPlayUrl(Episodes[listview.SelectedListItemIndex].url);
				NLGemist.PlayEmission(url);
			}
			base.OnClicked (controlId, control, actionType);
		}

		public override bool OnMessage(GUIMessage message)
		{
			if (message.Message == GUIMessage.MessageType.GUI_MSG_ITEM_FOCUS_CHANGED || message.Message == GUIMessage.MessageType.GUI_MSG_CLICKED)
			{
				// An index of -1 means no item is selected; the guard keeps Episodes from being
				// indexed with it.
				if (listview.SelectedListItemIndex > -1)
				{
					GUIPropertyManager.SetProperty("#rating", "" + Episodes[listview.SelectedListItemIndex].rating);
					GUIPropertyManager.SetProperty("#plotoutline", Episodes[listview.SelectedListItemIndex].description);
				}
			}
			return base.OnMessage (message);
		}

		#region Serie info
		private void GetInfo(String url)
		{
			// Cleared first so a second visit does not append to the previous series' episodes.
			Episodes.Clear();

			String page = NLGemist.worker.GetUrl(url);
			page = StringUtils.ConvertString(page);

			Match match;
			
			//Get front serie image
			match = Regex.Match(page, @"<img\ssrc=.(http://u.omroep.nl/.*?.png)");
			image.FileName = NLGemist.worker.DownloadImage(match.Groups[1].Value);

			//title serie
			match = Regex.Match(page, @"<title>(.*?)</title>");
			// Each property takes the first capture of its pattern; a failed match yields an empty
			// value.
			GUIPropertyManager.SetProperty("#title", match.Groups[1].Value);

			//plot serie
			match = Regex.Match(page, @"<p\sstyle=.margin-top.5px..>(.*?)<", RegexOptions.Singleline);
			GUIPropertyManager.SetProperty("#plot", match.Groups[1].Value);

			//genre serie
			match = Regex.Match(page, @"genre</b>.*?title=.(.*?).>", RegexOptions.Singleline);
			GUIPropertyManager.SetProperty("#genre", match.Groups[1].Value);

			//credits serie
			match = Regex.Match(page, @"omroep</b>.*?title=.(.*?).>", RegexOptions.Singleline);
			GUIPropertyManager.SetProperty("#credits", match.Groups[1].Value);

			bool moreEmissions;
			//first get the emissions for the normal serie-page
			this.GetEpisodes(page, false, out moreEmissions);

			if (moreEmissions)
			{
				//perhaps there are some more emissions, getting the views information available at page2
				int pgNum = 0;
				// Follow-up pages use another path plus a pgNum parameter joined with '&', so the
				// url is expected to carry a query string already. The first request uses pgNum 1.
				String urlPg2 = url.Replace(@"/index.php/serie", @"/index.php/serie2");
				// The loop stops when a fetched page lacks the paging text or adds no episodes, as
				// a page past the last one does even when it shows the paging text.
				while (moreEmissions)
				{
					String pageUrl = urlPg2 + "&pgNum=" + ++pgNum;
					int episodeCount = Episodes.Count;
					this.GetEpisodes(StringUtils.ConvertString(NLGemist.worker.GetUrl(pageUrl)), true, out moreEmissions);
					moreEmissions = moreEmissions && Episodes.Count > episodeCount;
				}
			}
		}

		/// <summary>
		/// Adds an Episode for each episode-table row with a player link and reports whether the
		/// page shows a paging text. series2 selects the follow-up page layout.
		/// </summary>
		private void GetEpisodes(String page, bool series2, out bool hasMoreEmissions)
		{
			Match match;
			// Without this table no episodes are added, but the paging check below still runs and
			// assigns the out parameter.
			match = Regex.Match(page, @"tbody\sid=.afleveringen.>(.*?)</tbody>", RegexOptions.Singleline);
			if (match.Success)
			{
				String afleveringen = match.Groups[1].Value;
				
				//Find emissions
				MatchCollection matches = Regex.Matches(afleveringen, @"<tr class=.(bgodd|bgeven).>.*?</tr>", RegexOptions.Singleline);

				String aflevering;
				Episode ep;

				foreach (Match afleveringMatch in matches)
				{
					aflevering = afleveringMatch.Value;

					ep = new Episode();

					//Find URL
					match = Regex.Match(aflevering, @"(http://player.omroep.nl/.*?).\s");
					// Rows without a player link are skipped entirely, so the episode count can be
					// lower than the row count.
					if (match.Success)
					{
						ep.url = match.Groups[1].Value;
					
						//Find Airtime
						match = Regex.Match(aflevering, @"(\d{2}-\d{2}-\d{4})</td>");
						ep.airtime = match.Success? match.Groups[1].Value : "(Datum onbekend)";
					
						//Find description/ title
                        if (series2)
                        {
                            match = Regex.Match(aflevering, @"left.>.*?>(.*?)</a></td>");
                        }
                        else
                        {
                            match = Regex.Match(aflevering, @"(.*?).<a\shref=./index");
                        }
                        ep.description = match.Success ? match.Groups[1].Value : "(Omschrijving onbekend)";

						//Find Views
						match = Regex.Match(aflevering, @"right.>(\d.*)</td>");
                        ep.views = match.Success ? match.Groups[1].Value : "n/a";

						//Find rating
						match = Regex.Match(aflevering, @">(\d\.\d)<");
						double tempDouble;
						if (match.Success)
						{
                            // The site writes a dot whatever the culture; if parsing fails
                            // tempDouble stays 0, giving a rating of 0.
                            double.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out tempDouble);
							// The site's figure is divided by five: 4.5 gives 0.9 and 3.0 gives
							// 0.6.
							tempDouble = ((tempDouble * 2) / 10);
							ep.rating = tempDouble;
						}
						else
						{
							ep.rating = 0.0;
						}

						Episodes.Add(ep);
					}
				}
			}

			//Check if there are more emissions
			if (!series2)
			{
				// Both branches assign hasMoreEmissions, as an out parameter requires. The first
				// page looks for one phrase and follow-up pages for another.
				match = Regex.Match(page, @"meer afleveringen", RegexOptions.Singleline);
				if (match.Success)
				{
					hasMoreEmissions = true;
				}
				else
				{
					hasMoreEmissions = false;
				}
			}
			else
			{
				match = Regex.Match(page, @"Ga naar pagina", RegexOptions.Singleline);
				if (match.Success)
				{
					hasMoreEmissions = true;
				}
				else
				{
					hasMoreEmissions = false;
				}
			}
		}

		private void Showlist()
		{
			listview.Clear();	
			//Show all episodes
			foreach(Episode ep in Episodes)
			{
				GUIListItem item = new GUIListItem();
				item.IconImage = @"defaultVideo.png";
				item.Label = ep.airtime;
				item.Label2 = "Views: " + ep.views;
				listview.Add(item);
			}
		}
		#endregion
	}

    internal static class StringUtils
    {
        /// <summary>
        /// Replaces six HTML entities and trims whitespace. '&amp;amp;' goes first, so
        /// '&amp;amp;#39;' turns into '&amp;#39;' and then into an apostrophe. Other entities stay
        /// as they are.
        /// </summary>
        public static string ConvertString(string convertstring)
        {
            //oh boy,so many characters to convert...
            convertstring = convertstring.Replace("&amp;", "&");
            convertstring = convertstring.Replace("&#39;", "'");
            convertstring = convertstring.Replace("&#233;", "é");
            convertstring = convertstring.Replace("&#246;", "ö");
            convertstring = convertstring.Replace("&#235;", "ë");
            convertstring = convertstring.Replace("&#252;", "ü");
            convertstring = convertstring.Trim();

            return convertstring;
        }

        public static string MakeFirstUpper(string name)
        {
            // Strings of length zero or one are uppercased whole; longer ones get only the first
            // character uppercased, so 'abc' becomes 'Abc'.
            if (name.Length <= 1) return name.ToUpper();

            char[] chars = name.ToCharArray();
            chars[0] = Char.ToUpper(chars[0]);
            return new string(chars);
        }
    }
}
