/*
 * Checks that favourites saved under one section name load back under that name only, with titles,
 * URLs and the optional host kept apart per entry, and that a section never saved loads as an
 * empty list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MediaPortal.GUI.TVGemist;
using Xunit;

namespace TVGemist.Tests
{
    public class FavoritesTests : HostTest
    {
        [Fact]
        public void SavedFavouritesLoadBackPerSection()
        {
            Favorites.SaveFavoritesXML("rtlgemist", new List<Serie> { new Serie("RTL Boulevard", "/programmas/rtlboulevard/videomenu.xml") });
            Favorites.SaveFavoritesXML("nlgemist", new List<Serie>
            {
                new Serie("zembla", "http://www.uitzendinggemist.nl/index.php/serie?serID=106", "http://www.net5.nl"),
                new Serie("Nova", "http://www.uitzendinggemist.nl/index.php/serie?serID=104"),
            });

            List<Serie> nl = Favorites.LoadFavoritesXML("nlgemist");
            // The saved title "zembla" must come back with its first letter in upper case, while
            // "Nova" stays as it is.
            Assert.Equal(new[] { "Zembla", "Nova" }, nl.Select(s => s.title));
            Assert.Equal("http://www.uitzendinggemist.nl/index.php/serie?serID=104", nl[1].url);
            Assert.Equal("http://www.net5.nl", nl[0].host);
            Assert.Null(nl[1].host);
            Assert.Equal("/programmas/rtlboulevard/videomenu.xml", Favorites.LoadFavoritesXML("rtlgemist").Single().url);
            // "sbsgemist" was never saved, and the HostTest constructor empties the config folder
            // before each test, so this only passes if a missing section gives an empty, non-null
            // list.
            Assert.Empty(Favorites.LoadFavoritesXML("sbsgemist"));
        }
    }
}
