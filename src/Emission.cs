/*
 * Data holders for the plugin's listed items. Emission carries the title, url and rating that
 * every list row needs, and Serie adds series details. Every Serie constructor first sets title
 * and url through the two-argument one.
 */
using MediaPortal;
using MediaPortal.Util;
using MediaPortal.Profile;
using MediaPortal.Player;
using MediaPortal.GUI.Library;
using MediaPortal.Dialogs;
using MediaPortal.Configuration;

namespace MediaPortal.GUI.TVGemist
{
    /// <summary>
    /// General Emission class to work with Serie and Episode
    /// </summary>
    public partial class Emission
    {
        /// <summary>
        /// Title and url start as empty strings rather than null, so string calls on an Emission
        /// built without them, such as ToLower in a title sort, still work.
        /// </summary>
        public string title = "";
        public string url = "";
        public double rating = 0;
    }

    /// <summary>
    /// Serie class to work with emission series like 'Goede Tijden'
    /// </summary>
    class Serie : Emission
    {
        public string host;
        public string lastEmissionUrl;
        public string plot;
        public string watched;
        public string image;

        /// <summary>
        /// All other constructors chain here. Fields they do not take stay null, and rating keeps
        /// its default of 0.
        /// </summary>
        public Serie(string title, string url)
        {
            this.title = title;
            this.url = url;
        }

        public Serie(string title, string url, string host)
            : this(title, url)
        {
            this.host = host;
        }

        public Serie(string title, string url, string lastEmissionUrl, string host) 
            : this(title, url)
        {
            this.lastEmissionUrl = lastEmissionUrl;
            this.host = host;
        }

        /// <summary>
        /// This overload fills plot, rating, watched and image but not host, so host stays null.
        /// </summary>
        public Serie(string title, string url, string lastEmissionUrl, string plot, double rating, string watched, string image)
            : this(title, url)
        {
            this.lastEmissionUrl = lastEmissionUrl;
            this.plot = plot;
            this.rating = rating;
            this.watched = watched;
            this.image = image;
        }

        /// <summary>
        /// Null fields appear as empty text in the concatenation rather than causing an exception.
        /// </summary>
        public override string ToString()
        {
            return "title: " + title + ", url: " + url + ", host: " + host + ", lastEmissionUrl: " + lastEmissionUrl
                + ", plot: " + plot + ", rating: " + rating + ", watched: " + watched + ", image: " + image;
        }

    }
}
