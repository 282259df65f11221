// Stand-in: the torrent site that the search engines of MyTorrents.xml search. It answers
// searches over its data file (data/site.xml) in XML, logs in with a session cookie, refuses the
// private search and downloads without that cookie, serves a .torrent for each torrent and the
// RSS and Atom feeds of data/feeds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace TorrentServers
{
    class TrackerSite : StandInServer
    {
        private XmlDocument _data;
        private string _dataFolder;
        private List<string> _sessions = new List<string>();

        public TrackerSite(string dataFolder, int port)
            : base(port)
        {
            _dataFolder = dataFolder;
            _data = new XmlDocument();
            _data.Load(Path.Combine(dataFolder, "site.xml"));
        }

        private string Address
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        protected override void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            bool loggedIn = request.Cookies["session"] != null && _sessions.Contains(request.Cookies["session"].Value);
            bool isPrivate = path.StartsWith("/private/");
            if (path == "/login")
            {
                Login(context);
            }
            else if (isPrivate && !loggedIn)
            {
                Reply(context, 403, "text/plain", "Log in first.");
            }
            else if (path.EndsWith("/search"))
            {
                Search(context, isPrivate);
            }
            else if (path.Contains("/download/"))
            {
                XmlElement torrent = _data.SelectNodes("site/torrent").Cast<XmlElement>().FirstOrDefault(t =>
                    t.GetAttribute("id") == path.Substring(path.LastIndexOf('/') + 1) && (t.GetAttribute("private") == "true") == isPrivate);
                if (torrent == null)
                {
                    Reply(context, 404, "text/plain", "No such torrent.");
                    return;
                }
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + torrent.GetAttribute("id") + ".torrent\"");
                Reply(context, 200, "application/x-bittorrent", Bencode.TorrentFile(torrent.GetAttribute("title"), long.Parse(torrent.GetAttribute("size")), Address + "/announce"));
            }
            else if (path.StartsWith("/feeds/") && File.Exists(Path.Combine(_dataFolder, "feeds", Path.GetFileName(path))))
            {
                string feed = File.ReadAllText(Path.Combine(_dataFolder, "feeds", Path.GetFileName(path))).Replace("{site}", Address);
                Reply(context, 200, (path.EndsWith(".atom") ? "application/atom+xml" : "application/rss+xml") + "; charset=utf-8", feed);
            }
            else
            {
                Reply(context, 404, "text/plain", "Not found.");
            }
        }

        private void Login(HttpListenerContext context)
        {
            var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(ReadBody(context.Request)));
            XmlElement site = _data.DocumentElement;
            if (form["user"] != site.GetAttribute("user") || form["password"] != site.GetAttribute("password"))
            {
                Reply(context, 403, "text/plain", "Wrong user or password.");
                return;
            }
            string session = Guid.NewGuid().ToString("N");
            lock (_sessions)
            {
                _sessions.Add(session);
            }
            context.Response.AddHeader("Set-Cookie", "session=" + session + "; path=/");
            Reply(context, 200, "text/plain", "Logged in.");
        }

        /// <summary>
        /// Torrents whose title holds the term (any case), ordered by the sort asked for: seeders,
        /// leechers, size or added, largest first; any other sort keeps the data file's order.
        /// </summary>
        private void Search(HttpListenerContext context, bool isPrivate)
        {
            string term = context.Request.QueryString["q"] ?? "";
            string sort = context.Request.QueryString["sort"] ?? "";
            IEnumerable<XmlElement> found = _data.SelectNodes("site/torrent").Cast<XmlElement>().Where(t =>
                (t.GetAttribute("private") == "true") == isPrivate && t.GetAttribute("title").IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0);
            if (sort == "added")
            {
                found = found.OrderByDescending(t => XmlConvert.ToDateTime(t.GetAttribute("added"), XmlDateTimeSerializationMode.Utc));
            }
            else if (sort == "seeders" || sort == "leechers" || sort == "size")
            {
                found = found.OrderByDescending(t => long.Parse(t.GetAttribute(sort)));
            }

            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
            {
                writer.WriteStartElement("results");
                foreach (XmlElement torrent in found)
                {
                    writer.WriteStartElement("torrent");
                    writer.WriteElementString("id", torrent.GetAttribute("id"));
                    writer.WriteElementString("title", torrent.GetAttribute("title"));
                    writer.WriteElementString("url", Address + (isPrivate ? "/private" : "") + "/download/" + torrent.GetAttribute("id"));
                    writer.WriteElementString("size", torrent.GetAttribute("size"));
                    writer.WriteElementString("seeds", torrent.GetAttribute("seeders"));
                    writer.WriteElementString("leechers", torrent.GetAttribute("leechers"));
                    writer.WriteElementString("date", torrent.GetAttribute("added"));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            Reply(context, 200, "text/xml", text.ToString());
        }
    }
}
