using System;
using MediaPortal.GUI.Library;
using MediaPortal.Player;

namespace MediaPortal.GUI.TVGemist
{
    /// <summary>
    /// TVGemist
    /// </summary>
    public class TVGemist : GUIWindow
    {
        #region SkinControls

        [SkinControlAttribute(2)]
        protected GUIButtonControl nlGemistBtn = null;
        [SkinControlAttribute(3)]
        protected GUIButtonControl rtlGemistBtn = null;
        [SkinControlAttribute(4)]
        protected GUIButtonControl sbsGemistBtn = null;

        #endregion

        #region Properties

        /// <summary>
        /// Window id 6799 must match the id the skin file and the window registry use for the main
        /// menu.
        /// </summary>
        public override int GetID
        {
            get { return (int)MyTVGemistWindows.Ids.TVGEMIST; }
            // The setter only forwards to the base, so the getter's fixed value is what callers
            // always see.
            set { base.GetID = value; }
        }

        #endregion

        #region Overrides

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\tvgemist_main.xml");
        }

        #endregion

        /// <summary>
        /// Each button opens its broadcaster's window; other controls fall through to the base
        /// handler only.
        /// </summary>
        protected override void OnClicked(int controlId, GUIControl control, MediaPortal.GUI.Library.Action.ActionType actionType)
        {
            if (control == nlGemistBtn)
            {
                GUIWindowManager.ActivateWindow((int)MyTVGemistWindows.Ids.UITZENDINGGEMIST);
            }
            else if (control == rtlGemistBtn)
            {
                GUIWindowManager.ActivateWindow((int)MyTVGemistWindows.Ids.RTLGEMIST);
            }
            else if (control == sbsGemistBtn)
            {
                GUIWindowManager.ActivateWindow((int)MyTVGemistWindows.Ids.SBSGEMIST);
            }

            base.OnClicked(controlId, control, actionType);
        }
    }

    /// <summary>
    /// Emission represents an base TV program
    /// </summary>
    public abstract partial class Emission : IEquatable<Emission>
    {
        /// <summary>
        /// Equality compares titles only, so two emissions with the same title count as equal
        /// whatever their url or rating.
        /// </summary>
        public bool Equals(Emission other)
        {
            // Throws when other or this.title is null.
            return this.title.Equals(other.title);
        }
    }

    /// <summary>
    /// Episode represents an episode of an emission (if you can see it you're lucky!)
    /// </summary>
    class Episode : Emission
    {
        #region Constructors/Destructors

        public Episode() { }

        /// <summary>
        /// Standard constructor, requires url so the player knows what to play.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="url"></param>
        public Episode(string title, string url)
            : this(title, null, null, url, null)
        {
        }

        public Episode(string title, string description, string airtime, string url)
            : this(title, description, airtime, url, null)
        {
        }

        /// <summary>
        /// All shorter constructors chain here, leaving the missing fields null.
        /// </summary>
        public Episode(string title, string description, string airtime, string url, string thumb)
        {
            this.title = title;
            this.description = description;
            this.airtime = airtime;
            this.url = url;
            this.thumb = thumb;
        }

        /// <summary>
        /// Generate an Episode from a known Episode
        /// </summary>
        /// <param name="title">Title of the episode</param>
        /// <param name="description">Description of the episode</param>
        /// <param name="airtime">Airtime for the episode (href)</param>
        /// <param name="url">The url for the emission at uitzendinggemist.nl</param>
        /// <param name="thumb">The thumb for the emission</param>
        /// <param name="views">The number of views</param>
        /// <param name="rating">The rating of the episode</param>
        public Episode(string title, string description, string airtime, string url, string thumb, string views, double rating)
            : this(title, description, airtime, url, thumb)
        {
            this.views = views;
            this.rating = rating;
        }
        #endregion

        #region Properties

        public string description;
        public string airtime;
        public string thumb;
        public string views;

        #endregion

        public override string ToString()
        {
            return "title: " + title + ", desc: " + description + ", time: " + airtime + ", url: " + url + ", thumb: " + thumb;
        }
    }
}
