/*
 * Tests of the NL window, each driven through Run with a script of host commands that starts at
 * home and clicks button 2. The window's state is then read back through Items, Property, Active
 * (6800 for the window, 6801 for series info) and the printed output. The tests cover the select
 * filters, the must-see list, favourites, series info and playback. Playback asserts the exact
 * stream url that g_Player received, so broadband, smallband and the download worker are each
 * checked by their url or dialog.
 */
using System.Globalization;
using System.IO;
using System.Net;
using MediaPortal.GUI.TVGemist;
using MediaPortal.Player;
using Xunit;

namespace TVGemist.Tests
{
    public class NLGemistTests : HostTest
    {
        [Fact]
        public void NavigationListsTheMatchingSeriesOfAllPages()
        {
            // Each choose names a select control and an option index, and the list is refilled
            // with only the series matching every choice made so far.
            Run("home", "click 2", "choose 3 0");
            Assert.Equal(new[] { "Boer zoekt Vrouw", "Brandpunt" }, Items);

            Run("choose 5 1");
            Assert.Equal(new[] { "Brandpunt", "Nova", "Zembla" }, Items);

            Run("choose 4 3");
            Assert.Equal(new[] { "De Wereld Draait Door" }, Items);

            // The omroep select's first option is the "choose" entry, which is dropped.
            Run("choose 6 0");
            Assert.Equal(new[] { "Boer zoekt Vrouw", "Brandpunt" }, Items);

            Run("choose 7 2");
            Assert.Equal(new[] { "Sesamstraat" }, Items);

            // With the site unreachable the window still opens, its choices empty.
            IWebProxy sites = WebRequest.DefaultWebProxy;
            // Pointing the default proxy at port 1 on the loopback address makes every default web
            // request fail, so the window opens with the site unreachable.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 1);
            string printed = null;
            try
            {
                Within(() => printed = Run("back", "click 2"));
            }
            finally
            {
                // Restoring the proxy in finally keeps later tests off the dead proxy even if Run
                // throws.
                WebRequest.DefaultWebProxy = sites;
            }
            Assert.DoesNotContain("error:", printed);
            Assert.Equal(6800, Active);
            // Nothing follows the colon, so the Omroep select got no options.
            Assert.Contains("SelectButtonControl \"Omroep\": " + System.Environment.NewLine, printed);
        }

        [Fact]
        public void MustSeeShowsThumbnailsAndDetailsAndPlays()
        {
            // With nl-NL, the rating 3.5 reads back as "3,5" below.
            CultureInfo.CurrentCulture = new CultureInfo("nl-NL");
            Run("home", "click 2");
            Assert.Equal(new[] { "Boer zoekt Vrouw", "De Wereld Draait Door", "Sesamstraat" }, Items);
            // The must-see list writes a thumbnail per series under Data/thumbs, named
            // MPTemp-serie plus the series id.
            Assert.True(File.Exists(Path.Combine(Data, "thumbs", "MPTemp-serie103.png")));

            Run("move 1");
            Assert.Equal("9870", Property("#votes"));
            Assert.Equal("3,5", Property("#rating"));
            Assert.Equal("Dagelijkse talkshow.", Property("#plot"));

            Run("select");
            // Select on the highlighted must-see item plays its broadband (bb) stream directly.
            Assert.Equal("http://cgi.omroep.nl/streams/1023/bb.wmv", g_Player.CurrentFile);
        }

        [Fact]
        public void FavouritesAreAddedSavedAndRemoved()
        {
            // Menu followed by 1 adds the highlighted series, Zembla at position 2, to the
            // favourites. The same keys remove it again below, so that menu entry toggles.
            Run("home", "click 2", "choose 5 1", "move 2", "menu", "1", "click 2");
            Assert.Equal(new[] { "Zembla" }, Items);

            Run("back");
            // After back, the favourites are in tvgemist_fav.xml, one entry per series keyed
            // programName plus its index.
            Assert.Contains("<entry name=\"programName.0\">Zembla</entry>", File.ReadAllText(Path.Combine(ConfigFolder, "tvgemist_fav.xml")));

            Run("click 2");
            Assert.Equal(new[] { "Zembla" }, Items);
            Run("move 0", "select");
            Assert.Equal("Zembla", Property("#title"));

            Run("back", "move 0", "menu", "1");
            Assert.Empty(Items);
        }

        [Fact]
        public void SeriesInfoListsEveryEpisode()
        {
            // The site's ratings have a dot, also where the culture's decimal sign is a comma, and
            // its pager shows on every page, also past the last one.
            CultureInfo.CurrentCulture = new CultureInfo("nl-NL");
            // The two selects lead from the filtered list into series info, window 6801.
            Within(() => Run("home", "click 2", "choose 3 0", "select", "select"));
            Assert.Equal(6801, Active);
            Assert.Equal("Boer zoekt Vrouw", Property("#title"));
            Assert.Equal("Boeren op zoek naar de liefde.", Property("#plot"));
            Assert.Equal("Amusement", Property("#genre"));
            Assert.Equal("KRO", Property("#credits"));
            // All five episodes are listed newest first, so the pages after the first are read and
            // the paging ends.
            Assert.Equal(new[] { "13-12-2026", "06-12-2026", "29-11-2026", "22-11-2026", "15-11-2026" }, Items);
            Assert.True(File.Exists(Path.Combine(Data, "thumbs", "MPTemp-serie101.png")));

            Run("move 3");
            // The site's dotted rating comes out with the culture's comma.
            Assert.Equal("0,8", Property("#rating"));
            Assert.Equal("Aflevering 2", Property("#plotoutline"));
        }

        [Fact]
        public void EpisodesAndLatestEmissionsPlay()
        {
            Run("home", "click 2", "choose 3 0", "select", "select", "move 4", "select");
            Assert.Equal("http://cgi.omroep.nl/streams/1001/bb.wmv", g_Player.CurrentFile);

            Run("back", "back", "choose 5 1", "move 2", "play");
            // Play on a list item plays the series' latest emission without opening series info.
            Assert.Equal("http://cgi.omroep.nl/streams/1052/bb.wmv", g_Player.CurrentFile);

            // An episode without the broadband stream plays nothing.
            g_Player.CurrentFile = null;
            string printed = Run("back", "choose 3 0", "select", "move 1", "select", "move 1", "select");
            Assert.DoesNotContain("error:", printed);
            Assert.Null(g_Player.CurrentFile);
        }

        [Fact]
        public void SmallbandPlaysTheSbStream()
        {
            // Same path as the play at 142, so the only change is sb in place of bb in the url.
            Setting("broadband", false);
            Run("home", "click 2", "choose 5 1", "move 2", "play");
            Assert.Equal("http://cgi.omroep.nl/streams/1052/sb.wmv", g_Player.CurrentFile);
        }

        [Fact]
        public void MissingSecurityCodeShowsTheDialogAndPlaysNothing()
        {
            // The static worker is set to a new NLGemistDownloadWorker before the window opens.
            // With it, item 1 finds no security code.
            NLGemist.worker = new NLGemistDownloadWorker();
            string printed = Run("home", "click 2", "choose 5 1", "move 1", "play");
            Assert.Contains("[dialog] Beveiligingscode niet gevonden", printed);
            Assert.Null(g_Player.CurrentFile);
            // The failed play leaves the user in the NL window.
            Assert.Equal(6800, Active);
        }
    }
}
