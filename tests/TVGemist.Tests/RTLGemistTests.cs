/*
 * Tests of the RTL window, reached from home with button 3. The root list holds folders. Selecting
 * one shows its episodes and subfolders and sets #navpath, and back climbs one level per press,
 * then leaves the window. Buttons 5 and 6 show two other listings, which the rtlHideDrm setting
 * filters. Playback asserts the wvx url that g_Player got for each rate setting, or the dialog
 * when none is found. Favourites are checked both through the window and through
 * Favorites.LoadFavoritesXML("rtlgemist").
 */
using System.Linq;
using MediaPortal.GUI.TVGemist;
using MediaPortal.Player;
using Xunit;

namespace TVGemist.Tests
{
    public class RTLGemistTests : HostTest
    {
        [Fact]
        public void BrowsesRootsAndFoldersAndBackUp()
        {
            Run("home", "click 3");
            Assert.Equal(new[] { "Editie NL", "Goede Tijden, Slechte Tijden", "Het Nieuwe Programma", "RTL Boulevard", "RTL Nieuws 19.30 uur", "RTL Nieuws Extra" }, Items);

            Run("move 3", "select");
            Assert.Equal(new[] { "Boulevard 12 december", "Boulevard 13 december", "Specials" }, Items);
            // #navpath is a space, then each folder name after a slash.
            Assert.Equal(" /RTL Boulevard", Property("#navpath"));

            Run("move 2", "select");
            // An empty folder shows this single placeholder item instead of an empty list.
            Assert.Equal(new[] { "(Geen items aangetroffen)" }, Items);
            Assert.Equal(" /RTL Boulevard/Specials", Property("#navpath"));

            // Each back prints the parent list with the folder just left marked by ">" and its
            // position.
            Assert.Contains("  > 2 Specials", Run("back"));
            Assert.Equal(" /RTL Boulevard", Property("#navpath"));
            Assert.Contains("  > 3 RTL Boulevard", Run("back"));
            Run("back");
            // A back at the root leaves the RTL window for 6799.
            Assert.Equal(6799, Active);

            Run("click 3", "click 5");
            Assert.Equal(new[] { "CSI: Miami", "Goede Tijden, Slechte Tijden", "Het Nieuwe Programma", "House", "RTL Nieuws Extra" }, Items);
            Run("click 6");
            Assert.Equal(new[] { "Actiefilms", "Film van de week", "Goede Tijden, Slechte Tijden", "Het Nieuwe Programma", "RTL Nieuws Extra" }, Items);

            // A url that is no absolute url gives an empty page.
            string page = null;
            // Page starts as null, so the assertion proves GetUrl returned the empty string.
            Within(() => page = RTLGemist.xmlWorker.GetUrl("videomenu.xml"));
            Assert.Equal("", page);
        }

        [Fact]
        public void HideDrmKeepsOnlyTheFreeSeries()
        {
            Setting("rtlHideDrm", true);
            Run("home", "click 3", "click 5");
            // Compared with the list at 201, hiding DRM drops CSI: Miami and House.
            Assert.Equal(new[] { "Goede Tijden, Slechte Tijden", "Het Nieuwe Programma", "RTL Nieuws Extra" }, Items);
            Run("click 6");
            // Here the film entries are dropped, and the placeholder shows up next to the
            // remaining series rather than only in an empty list.
            Assert.Equal(new[] { "(Geen items aangetroffen)", "Goede Tijden, Slechte Tijden", "Het Nieuwe Programma", "RTL Nieuws Extra" }, Items);
        }

        [Fact]
        public void SelectAndPlayKeysPlayTheEpisode()
        {
            Run("home", "click 3", "move 3", "select", "move 1", "select");
            Assert.Equal("http://www.rtl.nl/system/video/wvx/20011/1500.wvx", g_Player.CurrentFile);

            g_Player.CurrentFile = null;
            // Clearing CurrentFile first proves that play on the list item gives the same url as
            // select did.
            Run("back", "move 1", "play");
            Assert.Equal("http://www.rtl.nl/system/video/wvx/20011/1500.wvx", g_Player.CurrentFile);
        }

        [Fact]
        public void PlayingFallsBackOverTheRates()
        {
            Run("home", "click 3", "move 3", "select", "move 0", "select");
            // With default settings episode 0 plays at rate 364, while episode 1 played at 1500.
            Assert.Equal("http://www.rtl.nl/system/video/wvx/20012/364.wvx", g_Player.CurrentFile);

            Setting("rtlHiBps", false);
            Run("back", "move 1", "select");
            // With rtlHiBps off, episode 1 moves from 1500 to max.
            Assert.Equal("http://www.rtl.nl/system/video/wvx/20011/max.wvx", g_Player.CurrentFile);

            Setting("broadband", false);
            Run("back", "move 1", "select");
            // The rtlHiBps setting stays off, so with broadband off as well, episode 1 drops to
            // 225.
            Assert.Equal("http://www.rtl.nl/system/video/wvx/20011/225.wvx", g_Player.CurrentFile);
        }

        [Fact]
        public void EpisodeWithoutStreamsShowsTheDialog()
        {
            string printed = Run("home", "click 3", "move 0", "select", "move 1", "select");
            Assert.Contains("[dialog] Stream niet gevonden", printed);
            Assert.Null(g_Player.CurrentFile);
        }

        [Fact]
        public void FavouritesAreAddedSavedAndRemoved()
        {
            Run("home", "click 3", "move 3", "menu", "1", "click 2");
            Assert.Equal(new[] { "RTL Boulevard" }, Items);

            Run("back");
            // The saved favourite is one entry whose title is the folder name.
            Assert.Equal("RTL Boulevard", Favorites.LoadFavoritesXML("rtlgemist").Single().title);

            Run("click 3", "click 2", "select");
            // Opening the favourite gives the same #navpath as browsing to the folder.
            Assert.Equal(" /RTL Boulevard", Property("#navpath"));
            Run("move 1", "play", "back");
            Assert.Equal("http://www.rtl.nl/system/video/wvx/20011/1500.wvx", g_Player.CurrentFile);
            Run("back");
            Assert.Equal(new[] { "RTL Boulevard" }, Items);

            Run("menu", "1");
            Assert.Empty(Items);
            // Menu then play on the now empty favourites list must not print an error.
            Assert.DoesNotContain("error:", Run("menu", "play"));
        }
    }
}
