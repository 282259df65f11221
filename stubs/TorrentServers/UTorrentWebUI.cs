// Stand-in: uTorrent's WebUI, in memory, seeded from data/utorrent.xml. Basic authentication,
// gui/token.html with its GUID cookie, list=1, getfiles and the actions the plug-in sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace TorrentServers
{
    class UTorrentWebUI : StandInServer
    {
        private class Item
        {
            public string Hash, Name, Label, SavePath, StreamId;
            public int Status, Ratio, Peers, PeersSwarm, Seeds, SeedsSwarm;
            public long UpSpeed, DownSpeed, Eta;
            public List<FileItem> Files = new List<FileItem>();

            public long Size
            {
                get { return Files.Sum(f => f.Size); }
            }
            public long Downloaded
            {
                get { return Files.Sum(f => f.Downloaded); }
            }
        }

        private class FileItem
        {
            public string Name;
            public long Size, Downloaded;
            public int Priority;
        }

        private const int Build = 30235;
        private string _authorization;
        private string _folder;
        private string _token = Guid.NewGuid().ToString("N");
        private string _guid = Guid.NewGuid().ToString("N");
        private List<Item> _torrents = new List<Item>();

        public UTorrentWebUI(string dataFolder, int port)
            : base(port)
        {
            XmlDocument data = new XmlDocument();
            data.Load(Path.Combine(dataFolder, "utorrent.xml"));
            XmlElement root = data.DocumentElement;
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(root.GetAttribute("user") + ":" + root.GetAttribute("password")));
            _folder = root.GetAttribute("folder");
            foreach (XmlElement torrent in root.SelectNodes("torrent"))
            {
                Item item = new Item();
                item.Hash = torrent.GetAttribute("hash");
                item.Name = torrent.GetAttribute("name");
                item.Label = torrent.GetAttribute("label");
                item.SavePath = torrent.GetAttribute("savepath");
                item.StreamId = torrent.GetAttribute("streamid");
                item.Status = int.Parse(torrent.GetAttribute("status"));
                item.Ratio = int.Parse(torrent.GetAttribute("ratio"));
                item.Peers = int.Parse(torrent.GetAttribute("peers"));
                item.PeersSwarm = int.Parse(torrent.GetAttribute("peersswarm"));
                item.Seeds = int.Parse(torrent.GetAttribute("seeds"));
                item.SeedsSwarm = int.Parse(torrent.GetAttribute("seedsswarm"));
                item.UpSpeed = long.Parse(torrent.GetAttribute("upspeed"));
                item.DownSpeed = long.Parse(torrent.GetAttribute("downspeed"));
                item.Eta = long.Parse(torrent.GetAttribute("eta"));
                foreach (XmlElement file in torrent.SelectNodes("file"))
                {
                    item.Files.Add(new FileItem { Name = file.GetAttribute("name"), Size = long.Parse(file.GetAttribute("size")), Downloaded = long.Parse(file.GetAttribute("downloaded")), Priority = int.Parse(file.GetAttribute("priority")) });
                }
                if (item.Files.Count == 0)
                {
                    long size = long.Parse(torrent.GetAttribute("size"));
                    item.Files.Add(new FileItem { Name = item.Name, Size = size, Downloaded = size * int.Parse(torrent.GetAttribute("progress")) / 1000, Priority = 2 });
                }
                _torrents.Add(item);
            }
        }

        protected override void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            if (request.Headers["Authorization"] != _authorization)
            {
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"uTorrent\"");
                Reply(context, 401, "text/plain", "Unauthorized");
                return;
            }
            if (request.Url.AbsolutePath == "/gui/token.html")
            {
                context.Response.AddHeader("Set-Cookie", "GUID=" + _guid + "; path=/");
                Reply(context, 200, "text/html", "<html><div id='token' style='display:none;'>" + _token + "</div></html>");
                return;
            }
            if (request.Url.AbsolutePath != "/gui/" || request.QueryString["token"] != _token || request.Cookies["GUID"] == null || request.Cookies["GUID"].Value != _guid)
            {
                Reply(context, 400, "text/plain", "invalid request");
                return;
            }
            Dictionary<string, object> reply = new Dictionary<string, object>();
            reply["build"] = Build;
            lock (_torrents)
            {
                Answer(request, reply);
            }
            Reply(context, 200, "text/plain", JsonConvert.SerializeObject(reply));
        }

        private void Answer(HttpListenerRequest request, Dictionary<string, object> reply)
        {
            string action = request.QueryString["action"];
            string[] hashes = request.QueryString.GetValues("hash") ?? new string[0];
            List<Item> items = _torrents.Where(t => hashes.Contains(t.Hash)).ToList();
            if (request.QueryString["list"] == "1")
            {
                reply["label"] = _torrents.Where(t => t.Label != "").GroupBy(t => t.Label).Select(g => new object[] { g.Key, g.Count() });
                reply["torrents"] = _torrents.Select(Row);
                reply["torrentc"] = DateTime.Now.Ticks.ToString();
            }
            else if (action == "getfiles")
            {
                reply["files"] = items.SelectMany(t => new object[] { t.Hash, t.Files.Select(f => new object[] { f.Name, f.Size, f.Downloaded, f.Priority }) });
            }
            else if (action == "setprio")
            {
                foreach (string index in request.QueryString.GetValues("f"))
                {
                    items.ForEach(t => t.Files[int.Parse(index)].Priority = int.Parse(request.QueryString["p"]));
                }
            }
            else if (action == "setprops" && request.QueryString["s"] == "label")
            {
                items.ForEach(t => t.Label = request.QueryString["v"]);
            }
            else if (action == "start" || action == "stop" || action == "pause" || action == "unpause")
            {
                foreach (Item item in items)
                {
                    if (action == "start") item.Status = (item.Status | 1 | 64) & ~32;
                    if (action == "stop") item.Status &= ~(1 | 32 | 64);
                    if (action == "pause" && (item.Status & 1) == 1) item.Status |= 32;
                    if (action == "unpause") item.Status &= ~32;
                }
            }
            else if (action == "remove" || action == "removedata")
            {
                _torrents.RemoveAll(items.Contains);
            }
            else if (action == "add-url")
            {
                Add(new WebClient().DownloadData(request.QueryString["s"]), null, reply);
            }
            else if (action == "add-file")
            {
                Add(TorrentFilePart(request), request.QueryString["path"], reply);
            }
            else
            {
                reply["error"] = "unknown request";
            }
        }

        /// <summary>
        /// One row of list=1, in the WebUI's order of columns.
        /// </summary>
        private object[] Row(Item t)
        {
            long progress = t.Size == 0 ? 0 : (long)Math.Round(t.Downloaded * 1000.0 / t.Size);
            bool started = (t.Status & 1) == 1;
            string message = (t.Status & 32) == 32 ? "Paused" : !started ? "Stopped" : progress == 1000 ? "Seeding" : "Downloading";
            return new object[] { t.Hash, t.Status, t.Name, t.Size, progress, t.Downloaded, t.Downloaded * t.Ratio / 1000, t.Ratio,
                t.UpSpeed, t.DownSpeed, t.Eta, t.Label, t.Peers, t.PeersSwarm, t.Seeds, t.SeedsSwarm, 65536,
                started ? _torrents.IndexOf(t) + 1 : -1, t.Size - t.Downloaded, "", "", message, t.StreamId, 1764000000, 0, "", t.SavePath };
        }

        /// <summary>
        /// Reads the .torrent's name, size and info hash into a new started torrent.
        /// </summary>
        private void Add(byte[] torrentFile, string path, Dictionary<string, object> reply)
        {
            Item item = new Item();
            long size;
            Bencode.ReadTorrent(torrentFile, out item.Name, out size, out item.Hash);
            if (_torrents.Any(t => t.Hash == item.Hash))
            {
                reply["error"] = "The torrent is already in the list.";
                return;
            }
            item.Files.Add(new FileItem { Name = item.Name, Size = size, Priority = 2 });
            item.Status = 1 | 8 | 64 | 128;
            item.Label = "";
            item.StreamId = "";
            item.SavePath = path ?? _folder;
            _torrents.Add(item);
        }

        /// <summary>
        /// The bytes of the multipart field torrent_file.
        /// </summary>
        private static byte[] TorrentFilePart(HttpListenerRequest request)
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            string body = latin1.GetString(ReadBody(request));
            string boundary = "--" + request.ContentType.Substring(request.ContentType.IndexOf("boundary=") + 9);
            string part = body.Split(new[] { boundary }, StringSplitOptions.None).First(p => p.Contains("name=\"torrent_file\""));
            int start = part.IndexOf("\r\n\r\n") + 4;
            return latin1.GetBytes(part.Substring(start, part.LastIndexOf("\r\n") - start));
        }
    }
}
