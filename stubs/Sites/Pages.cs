// Stand-in for the broadcaster web sites: renders each site's pages from sites.xml, in the forms
// the plug-in reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Sites
{
    public class Pages
    {
        private const int SeriesPerPage = 2;
        private const int EpisodesPerPage = 2;

        /// <summary>
        /// A 1x1 PNG, for every thumbnail.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private XElement data = XDocument.Load(typeof(Pages).Assembly.GetManifestResourceStream("sites.xml")).Root;

        public Response Render(Uri url, Dictionary<string, string> cookies)
        {
            string path = Regex.Replace(url.AbsolutePath, "/{2,}", "/");
            Dictionary<string, string> query = url.Query.TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First().Length > 1 ? g.First()[1] : ""));
            switch (url.Host)
            {
                case "www.uitzendinggemist.nl":
                    return Uitzendinggemist(path, query);
                case "u.omroep.nl":
                    return Image(Serie(Regex.Match(path, @"^/img/serie(\d+)\.png$").Groups[1].Value) != null);
                case "player.omroep.nl":
                case "cgi.omroep.nl":
                    return Player(path, query, cookies);
                case "www.rtl.nl":
                    return Rtl(path);
                default:
                    return Sbs(url.Host, path);
            }
        }

        private static Response Image(bool exists)
        {
            return exists ? new Response { ContentType = "image/png", Body = Png } : Response.NotFound;
        }

        private static string Arg(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) ? value : "";
        }

        private static int Page(Dictionary<string, string> query)
        {
            int page;
            return int.TryParse(Arg(query, "pgNum"), out page) && page > 0 ? page : 1;
        }

        #region www.uitzendinggemist.nl

        private IEnumerable<XElement> AllSeries
        {
            get { return data.Element("nl").Elements("serie").OrderBy(s => (string)s.Attribute("title")); }
        }

        private XElement Serie(string id)
        {
            return AllSeries.FirstOrDefault(s => (string)s.Attribute("id") == id);
        }

        private static string Selection(string searchitem, string value)
        {
            return "index.php/selectie?searchitem=" + searchitem + "&" + searchitem + "=" + value;
        }

        private static string PlayerLink(XElement episode)
        {
            return "http://player.omroep.nl/?aflID=" + (string)episode.Attribute("id");
        }

        private Response Uitzendinggemist(string path, Dictionary<string, string> query)
        {
            if (path == "/")
            {
                return Response.Text("text/html", MainPage());
            }
            if (path == "/index.php/selectie")
            {
                string searchitem = Arg(query, "searchitem");
                string value = Arg(query, searchitem);
                Func<XElement, bool> filter;
                switch (searchitem)
                {
                    case "letter": filter = s => ((string)s.Attribute("title")).StartsWith(value, StringComparison.OrdinalIgnoreCase); break;
                    case "dag": filter = s => s.Elements("episode").Any(e => (string)e.Attribute("date") == value); break;
                    case "net": filter = s => (string)s.Attribute("net") == value; break;
                    case "omroep": filter = s => (string)s.Attribute("omroepId") == value; break;
                    case "genre": filter = s => (string)s.Attribute("genreId") == value; break;
                    default: return Response.NotFound;
                }
                StringBuilder html = new StringBuilder("<html><body>\n<!-- selectie block -->\n<table>\n");
                foreach (XElement serie in AllSeries.Where(filter).Skip((Page(query) - 1) * SeriesPerPage).Take(SeriesPerPage))
                {
                    html.AppendFormat("<tr><td><a class=\"title\" href=\"index.php/serie?serID={0}\">{1}</a></td>"
                        + "<td><a href=\"{2}\"target=\"_blank\">Laatste uitzending</a></td></tr>\n",
                        serie.Attribute("id").Value, serie.Attribute("title").Value, PlayerLink(serie.Element("episode")));
                }
                return Response.Text("text/html", html.Append("</table>\n<!--// selectie block -->\n</body></html>").ToString());
            }
            XElement found = Serie(Arg(query, "serID"));
            if (found != null && path == "/index.php/serie")
            {
                return Response.Text("text/html", SeriePage(found));
            }
            if (found != null && path == "/index.php/serie2")
            {
                return Response.Text("text/html", MoreEpisodesPage(found, Page(query)));
            }
            return Response.NotFound;
        }

        private string MainPage()
        {
            IEnumerable<XElement> series = AllSeries.ToList();
            StringBuilder html = new StringBuilder("<html><head><title>Uitzending Gemist</title></head><body>\n<div id=\"nav_letter\">");
            foreach (string letter in series.Select(s => ((string)s.Attribute("title")).Substring(0, 1).ToLower()).Distinct())
            {
                html.AppendFormat("<a href=\"{0}\">{1}</a> ", Selection("letter", letter), letter.ToUpper());
            }
            html.Append("</div>\n<div id=\"nav_dag\">");
            foreach (string day in series.Elements("episode").Select(e => (string)e.Attribute("date")).Distinct()
                .OrderByDescending(d => DateTime.ParseExact(d, "dd-MM-yyyy", null)))
            {
                html.AppendFormat("<a href=\"{0}\">{1}</a> ", Selection("dag", day), day);
            }
            html.Append("</div>\n<div id=\"nav_net\">");
            foreach (string net in series.Select(s => (string)s.Attribute("net")).Distinct().OrderBy(n => n))
            {
                html.AppendFormat("<a href=\"{0}\">Nederland {1}</a> ", Selection("net", net), net);
            }
            html.Append("</div>\n<form>\n");
            foreach (string select in new[] { "omroep", "genre" })
            {
                html.AppendFormat("<select id=\"{0}\" name=\"{0}\"><option value=\"\">Kies een {0}</option>", select);
                foreach (var option in series.Select(s => new { id = (string)s.Attribute(select + "Id"), name = (string)s.Attribute(select) }).Distinct().OrderBy(o => o.name))
                {
                    html.AppendFormat("<option value=\"{0}\">{1}</option>", option.id, option.name);
                }
                html.Append("</select>\n");
            }
            html.Append("</form>\n<!-- moet je zien -->\n");
            foreach (XElement serie in series.Where(s => (string)s.Attribute("mustsee") == "yes"))
            {
                html.AppendFormat("<div class=\"mjz\">bekeken <span>{0} keer</span> Waardering: {1} /10\n"
                    + "<a href=\"index.php/serie?serID={2}\" class=\"title\"><img src=\"http://u.omroep.nl/img/serie{2}.png\" alt=\"\" /></a>\n"
                    + "<a href=\"index.php/serie?serID={2}\" class=\"title\">{3}</a>\n<p style=\"margin:5px;\">{4}</p>\n"
                    + "<a href=\"{5}\" target=\"_blank\">Bekijk</a></div>\n",
                    serie.Attribute("views").Value, serie.Attribute("rating").Value, serie.Attribute("id").Value,
                    serie.Attribute("title").Value, serie.Attribute("plot").Value, PlayerLink(serie.Element("episode")));
            }
            return html.Append("<!-- einde moet je zien -->\n</body></html>").ToString();
        }

        private string SeriePage(XElement serie)
        {
            StringBuilder html = new StringBuilder();
            html.AppendFormat("<html><head><title>{0}</title></head><body>\n<img src=\"http://u.omroep.nl/img/serie{1}.png\" alt=\"\" />\n"
                + "<p style=\"margin-top:5px;\">{2}</p>\n"
                + "<b>genre</b> <a href=\"{3}\" title=\"{4}\">{4}</a>\n<b>omroep</b> <a href=\"{5}\" title=\"{6}\">{6}</a>\n"
                + "<table><tbody id=\"afleveringen\">\n",
                serie.Attribute("title").Value, serie.Attribute("id").Value, serie.Attribute("plot").Value,
                Selection("genre", serie.Attribute("genreId").Value), serie.Attribute("genre").Value,
                Selection("omroep", serie.Attribute("omroepId").Value), serie.Attribute("omroep").Value);
            int row = 0;
            foreach (XElement episode in serie.Elements("episode").Take(EpisodesPerPage))
            {
                html.AppendFormat("<tr class=\"{0}\"><td>\n{1} <a href=\"/index.php/aflevering?aflID={2}\">info</a></td>\n"
                    + "<td>{3}</td>\n<td><a href=\"{4}\" target=\"_blank\">Bekijk</a></td>\n<td>{5}</td>\n<td align=\"right\">{6}</td>\n</tr>\n",
                    row++ % 2 == 0 ? "bgodd" : "bgeven", episode.Attribute("title").Value, episode.Attribute("id").Value,
                    episode.Attribute("date").Value, PlayerLink(episode), episode.Attribute("rating").Value, episode.Attribute("views").Value);
            }
            html.Append("</tbody></table>\n");
            if (serie.Elements("episode").Count() > EpisodesPerPage)
            {
                html.AppendFormat("<a href=\"index.php/serie2?serID={0}&amp;pgNum=1\">meer afleveringen</a>\n", serie.Attribute("id").Value);
            }
            return html.Append("</body></html>").ToString();
        }

        private string MoreEpisodesPage(XElement serie, int page)
        {
            int skip = EpisodesPerPage * page;
            StringBuilder html = new StringBuilder();
            html.AppendFormat("<html><head><title>{0}</title></head><body>\n<table><tbody id=\"afleveringen\">\n", serie.Attribute("title").Value);
            int row = 0;
            foreach (XElement episode in serie.Elements("episode").Skip(skip).Take(EpisodesPerPage))
            {
                html.AppendFormat("<tr class=\"{0}\"><td align=\"left\"><a href=\"{1}\" target=\"_blank\">{2}</a></td>\n"
                    + "<td>{3}</td>\n<td>{4}</td>\n<td align=\"right\">{5}</td>\n</tr>\n",
                    row++ % 2 == 0 ? "bgodd" : "bgeven", PlayerLink(episode), episode.Attribute("title").Value,
                    episode.Attribute("date").Value, episode.Attribute("rating").Value, episode.Attribute("views").Value);
            }
            html.Append("</tbody></table>\n");
            // The pager, on every page when there is more than one, also past the last page.
            int pages = (serie.Elements("episode").Count() - 1) / EpisodesPerPage;
            if (pages > 1)
            {
                html.Append("Ga naar pagina");
                for (int i = 1; i <= pages; i++)
                {
                    html.AppendFormat(" <a href=\"index.php/serie2?serID={0}&amp;pgNum={1}\">{1}</a>", serie.Attribute("id").Value, i);
                }
                html.Append("\n");
            }
            return html.Append("</body></html>").ToString();
        }

        #endregion

        #region player.omroep.nl

        /// <summary>
        /// The security code of an episode for a session.
        /// </summary>
        private static string SecurityCode(string episodeId, string session)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.ASCII.GetBytes(episodeId + ":" + session)).Select(b => b.ToString("x2")));
            }
        }

        private Response Player(string path, Dictionary<string, string> query, Dictionary<string, string> cookies)
        {
            Match stream = Regex.Match(path, @"^/streams/(\d+)/(bb|sb)\.wmv$");
            string id = stream.Success ? stream.Groups[1].Value : Arg(query, "aflID");
            XElement episode = data.Element("nl").Elements("serie").Elements("episode")
                .FirstOrDefault(e => (string)e.Attribute("id") == id && (string)e.Attribute("online") != "no");
            string session;
            cookies.TryGetValue("sessid", out session);
            string code = episode != null && session != null ? SecurityCode(id, session) : null;

            if (path == "/")
            {
                Response page = Response.Text("text/html", "<html><body>Uitzending " + id + "</body></html>");
                if (episode != null)
                {
                    page.SetCookie = "sessid=" + Guid.NewGuid().ToString("N") + "; path=/";
                }
                return page;
            }
            if (path == "/js/initialization.js.php")
            {
                return Response.Text("text/javascript", code == null ? "// geen toegang\n" : "var securityCode = '" + code + "';\n");
            }
            if (path == "/xml/metaplayer.xml.php")
            {
                XElement streams = new XElement("streams");
                if (code != null && code == Arg(query, "md5"))
                {
                    foreach (string quality in ((string)episode.Attribute("streams") ?? "bb sb").Split(' '))
                    {
                        streams.Add(new XElement("stream", new XAttribute("compressie_kwaliteit", quality),
                            new XAttribute("compressie_formaat", "wmv"), "http://cgi.omroep.nl/streams/" + id + "/" + quality + ".wmv"));
                    }
                }
                return Response.Text("text/xml", new XElement("metaplayer", streams).ToString());
            }
            // Outside the three known player paths, a /streams/{id}/bb.wmv or sb.wmv path of an
            // episode that is not marked offline answers with only the ASCII text "wmv " plus the
            // path under a Windows Media content type, where a real stream server sends video
            // data.
            return stream.Success && episode != null ? new Response { ContentType = "video/x-ms-wmv", Body = Encoding.ASCII.GetBytes("wmv " + path) } : Response.NotFound;
        }

        #endregion

        #region www.rtl.nl

        private Response Rtl(string path)
        {
            int menu = path.IndexOf("/system/video/menu/");
            if (menu >= 0)
            {
                string rel = path.Substring(menu + "/system/video/menu".Length);
                XElement found = data.Element("rtl").Elements("menu").FirstOrDefault(m => (string)m.Attribute("rel") == rel);
                return found == null ? Response.NotFound : Response.Text("text/xml", new XElement("ul", found.Elements().Select(e =>
                    new XElement("li", new XAttribute("class", e.Name == "folder" ? "folder" : "video"), new XAttribute("rel", (string)e.Attribute("rel")), e.Value))).ToString());
            }
            Match wvx = Regex.Match(path, @"^/system/video/wvx(/\d+)/(\w+)\.wvx$");
            XElement episode = data.Element("rtl").Elements("menu").Elements("episode").FirstOrDefault(e => (string)e.Attribute("rel") == wvx.Groups[1].Value);
            if (wvx.Success && episode != null && ((string)episode.Attribute("rates")).Split(' ').Contains(wvx.Groups[2].Value))
            {
                return Response.Text("video/x-ms-wvx", "<asx version=\"3.0\"><entry><ref href=\"mms://streams.rtl.nl" + wvx.Groups[1].Value + "_" + wvx.Groups[2].Value + ".wmv\" /></entry></asx>");
            }
            return Response.NotFound;
        }

        #endregion

        #region www.net5.nl, www.sbs6.nl, www.veronicatv.nl

        private Response Sbs(string host, string path)
        {
            XElement channel = data.Element("sbs").Elements("channel").FirstOrDefault(c => (string)c.Attribute("host") == host);
            if (channel == null)
            {
                return Response.NotFound;
            }
            if (path == (string)channel.Attribute("overview"))
            {
                StringBuilder html = new StringBuilder("<html><body><div id=\"content-left\"><span>Programma gemist overzicht</span>\n");
                foreach (XElement programme in channel.Elements("programme"))
                {
                    html.AppendFormat("<div class=\"title\"><a href=\"/web/show/id={0}/langid=43\"><span>{1}</span></a></div>\n",
                        programme.Attribute("id").Value, programme.Attribute("title").Value);
                }
                return Response.Text("text/html", html.Append("</div>\n<div id=\"content-right\"></div></body></html>").ToString());
            }
            Match match = Regex.Match(path, @"^/web/show/id=(\d+)/langid=43$|^/web/show/id=\d+/videoid=(\d+)$|^/thumbs/(\d+)\.png$|^/media/(\d+)\.wmv$");
            XElement shown = channel.Elements("programme").FirstOrDefault(p => (string)p.Attribute("id") == match.Groups[1].Value);
            if (shown != null)
            {
                StringBuilder html = new StringBuilder("<html><body>\n");
                foreach (XElement episode in shown.Elements("episode"))
                {
                    html.AppendFormat("<div class=\"item\"><a href=\"/web/show/id={0}/videoid={1}\" class=\"thumb\"><img src=\"/thumbs/{1}.png\" alt=\"\" /></a>\n"
                        + "<div class=\"title\"><span>{2}</span></div>\n<div class=\"airtime\"><span>{3}</span></div>\n"
                        + "<div class=\"text\"><span>{4}</span></div>\n<div class=\"clearer\"></div></div>\n",
                        shown.Attribute("id").Value, episode.Attribute("id").Value, episode.Value, episode.Attribute("airtime").Value, episode.Attribute("text").Value);
                }
                return Response.Text("text/html", html.Append("<div class=\"pages\">1</div>\n</body></html>").ToString());
            }
            string episodeId = match.Groups[2].Value + match.Groups[3].Value + match.Groups[4].Value;
            XElement found = channel.Elements("programme").Elements("episode").FirstOrDefault(e => (string)e.Attribute("id") == episodeId);
            bool streams = found != null && (string)found.Attribute("stream") != "no";
            if (found != null && match.Groups[2].Success)
            {
                return Response.Text("text/html", "<html><body><h1>" + found.Value + "</h1>\n"
                    + (streams ? "<a class=\"wmv-player-holder\" href=\"http://" + host + "/media/" + episodeId + ".wmv\"></a>\n" : "<p>Deze uitzending is niet meer te zien.</p>\n")
                    + "</body></html>");
            }
            if (found != null && match.Groups[3].Success)
            {
                return Image(true);
            }
            if (streams && match.Groups[4].Success)
            {
                // The video body is only the ASCII text "wmv " plus the path, not the Windows
                // Media data a real server sends.
                return new Response { ContentType = "video/x-ms-wmv", Body = Encoding.ASCII.GetBytes("wmv " + path) };
            }
            return Response.NotFound;
        }

        #endregion
    }
}
