/*
 * Tests of the SBS window, reached from home with button 4. The same five programmes are expected
 * in the list reached through clicks 2 and 3. Favourites are checked, stored under "sbsgemist"
 * with the programme's page url. Selecting a programme opens window 6804 with its episodes, a
 * thumbnail and per-episode descriptions. Selecting an episode plays its stream or shows a dialog.
 */
using System.IO;
using System.Linq;
using MediaPortal.GUI.TVGemist;
using MediaPortal.Player;
using Xunit;

namespace TVGemist.Tests
{
    public class SBSGemistTests : HostTest
    {
        /// <summary>
        /// Shared expectation for both list checks in the first test.
        /// </summary>
        private static readonly string[] Programmes = { "Desperate Housewives", "Grey's Anatomy", "Hart van Nederland", "Shownieuws", "Voetbal International" };

        [Fact]
        public void ListsTheProgrammesOfTheThreeChannels()
        {
            Run("home", "click 4");
            Assert.Equal(Programmes, Items);

            Run("click 2", "click 3");
            Assert.Equal(Programmes, Items);
        }

        [Fact]
        public void FavouritesAreAddedSavedAndRemoved()
        {
            Run("home", "click 4", "move 4", "menu", "1", "click 2");
            Assert.Equal(new[] { "Voetbal International" }, Items);

            Run("back");
            // The stored favourite keeps the programme page's url, which is what reopening it
            // needs.
            Assert.Equal("http://www.veronicatv.nl/web/show/id=401/langid=43", Favorites.LoadFavoritesXML("sbsgemist").Single().url);

            Run("click 4", "click 2", "move 0", "select");
            // Selecting the favourite lists that programme's episodes.
            Assert.Equal(new[] { "VI 14 december" }, Items);

            Run("back", "click 2", "move 0", "menu", "1");
            Assert.Empty(Items);
        }

        [Fact]
        public void ProgrammeShowsItsEpisodes()
        {
            string printed = Run("home", "click 4", "move 1", "select");
            Assert.Equal(6804, Active);
            Assert.Equal("Grey's Anatomy", Property("#emissionTitle"));
            Assert.Equal(new[] { "Seizoen 6, aflevering 9", "Seizoen 6, aflevering 8" }, Items);
            // The printed list shows each episode's title and air time joined by " | ".
            Assert.Contains("Seizoen 6, aflevering 8 | vr 5 dec 21:30", printed);
            Assert.True(File.Exists(Path.Combine(Data, "thumbs", "MPTemp-2012.png")));

            Run("move 1");
            // An episode without a description shows this placeholder text.
            Assert.Equal("(Geen beschrijving)", Property("#description"));
            Run("move 0");
            Assert.Equal("Meredith krijgt slecht nieuws.", Property("#description"));
        }

        [Fact]
        public void EpisodePlaysItsStreamOrShowsTheDialog()
        {
            Run("home", "click 4", "move 2", "select", "move 0", "select");
            Assert.Equal("http://www.sbs6.nl/media/3011.wmv", g_Player.CurrentFile);

            g_Player.CurrentFile = null;
            string printed = Run("back", "move 1", "select");
            // Episode 1 of Hart van Nederland has no stream, so a dialog shows and nothing plays.
            Assert.Contains("[dialog] Stream niet gevonden", printed);
            Assert.Null(g_Player.CurrentFile);
        }
    }
}
