// Stand-in: Azureus' XML-over-HTTP interface (POST /process.cgi), in memory, seeded from
// data/azureus.xml. It reads the REQUEST documents and answers each METHOD with the elements the
// AzCommunication parsers read; every object carries its _object_id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace TorrentServers
{
    class AzureusServer : StandInServer
    {
        private class TorrentObject
        {
            public long Id;
            public string Name, Hash;
            public long Size;
        }

        /// <summary>
        /// Nothing here ever advances: completion, speeds, seeds, leechers and ratio keep the
        /// values from data/azureus.xml, where Azureus reports a live download.
        /// </summary>
        private class Download
        {
            public long Id, StatsId, AnnounceId, Downloaded, DownSpeed, UpSpeed, Created;
            public TorrentObject Torrent;
            public int State, Completed, Ratio, Seeds, Leechers, Position, Priority = 2;
            public string Category, Eta;
            public bool Paused;
        }

        private long _nextId = 1000;
        private long _connectionId = DateTime.Now.Ticks;
        private long _singletonId, _torrentManagerId, _downloadManagerId, _categoryId;
        private List<Download> _downloads = new List<Download>();
        private Dictionary<long, TorrentObject> _torrents = new Dictionary<long, TorrentObject>();
        private Dictionary<long, string> _urlDownloaders = new Dictionary<long, string>();

        public AzureusServer(string dataFolder, int port)
            : base(port)
        {
            _singletonId = NewId();
            _torrentManagerId = NewId();
            _downloadManagerId = NewId();
            _categoryId = NewId();
            XmlDocument data = new XmlDocument();
            data.Load(Path.Combine(dataFolder, "azureus.xml"));
            foreach (XmlElement seed in data.SelectNodes("azureus/download"))
            {
                TorrentObject torrent = NewTorrent(seed.GetAttribute("name"), seed.GetAttribute("hash"), long.Parse(seed.GetAttribute("size")));
                Download download = NewDownload(torrent);
                download.Completed = int.Parse(seed.GetAttribute("completed"));
                download.Downloaded = torrent.Size * download.Completed / 1000;
                download.State = int.Parse(seed.GetAttribute("state"));
                download.Category = seed.GetAttribute("category");
                download.Eta = seed.GetAttribute("eta");
                download.DownSpeed = long.Parse(seed.GetAttribute("downspeed"));
                download.UpSpeed = long.Parse(seed.GetAttribute("upspeed"));
                download.Seeds = int.Parse(seed.GetAttribute("seeds"));
                download.Leechers = int.Parse(seed.GetAttribute("leechers"));
                download.Ratio = int.Parse(seed.GetAttribute("ratio"));
            }
        }

        private long NewId()
        {
            return _nextId++;
        }

        private TorrentObject NewTorrent(string name, string hash, long size)
        {
            TorrentObject torrent = new TorrentObject { Id = NewId(), Name = name, Hash = hash, Size = size };
            _torrents[torrent.Id] = torrent;
            return torrent;
        }

        /// <summary>
        /// A download of the torrent, waiting to start.
        /// </summary>
        private Download NewDownload(TorrentObject torrent)
        {
            Download download = new Download { Id = NewId(), StatsId = NewId(), AnnounceId = NewId(), Torrent = torrent, State = 1, Category = "", Eta = "" };
            download.Created = DateTime.Now.Ticks / 10000;
            download.Position = _downloads.Count + 1;
            _downloads.Add(download);
            return download;
        }

        protected override void Handle(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/process.cgi")
            {
                Reply(context, 404, "text/plain", "Not found.");
                return;
            }
            XmlDocument request = new XmlDocument();
            request.LoadXml(Encoding.GetEncoding("ISO-8859-1").GetString(ReadBody(context.Request)));
            XElement response = new XElement("RESPONSE");
            lock (_downloads)
            {
                Answer(request, response);
            }
            Reply(context, 200, "text/xml", response.ToString());
        }

        private void Answer(XmlDocument request, XElement response)
        {
            string method = request.SelectSingleNode("REQUEST/METHOD").InnerText;
            XmlNode target = request.SelectSingleNode("REQUEST/OBJECT/_object_id");
            long targetId = target == null ? 0 : long.Parse(target.InnerText);
            XmlNodeList entries = request.SelectNodes("REQUEST/PARAMS/ENTRY");
            Download download = _downloads.FirstOrDefault(d => d.Id == targetId);
            switch (method)
            {
                case "getSingleton":
                    response.Add(ObjectOf(_singletonId), new XElement("_connection_id", _connectionId));
                    break;
                case "getTorrentManager":
                    response.Add(ObjectOf(_torrentManagerId));
                    break;
                case "getDownloadManager":
                    response.Add(ObjectOf(_downloadManagerId));
                    break;
                case "getAttribute[String]":
                    // Always answers with the one category attribute, whatever name the request
                    // asks for, where Azureus' torrent manager looks the attribute up by its name.
                    response.Add(ObjectOf(_categoryId));
                    break;
                case "getDownloads":
                    response.Add(_downloads.Select(d => new XElement("ENTRY", Fields(d))));
                    break;
                case "getAttribute[TorrentAttribute]":
                    // The attribute object in the request is not read: the category comes back for
                    // any attribute, where Azureus gives the value of the attribute asked for.
                    response.Add(download.Category);
                    break;
                case "setAttribute[TorrentAttribute,String]":
                    download.Category = entries[1].InnerText;
                    break;
                case "getPriority":
                    response.Add(download.Priority);
                    break;
                case "setIndex[int]":
                    download.Position = int.Parse(entries[0].InnerText);
                    break;
                case "stop":
                case "pause":
                    download.State = 7;
                    download.Paused = method == "pause";
                    break;
                case "restart":
                    download.State = download.Completed == 1000 ? 5 : 4;
                    download.Paused = false;
                    break;
                case "remove[boolean,boolean]":
                    // Both boolean parameters are ignored and nothing leaves disk, where Azureus'
                    // remove can also delete the torrent file and the downloaded data.
                    _downloads.Remove(download);
                    break;
                case "createFromBEncodedData[byte[]]":
                    string hex = entries[0].InnerText;
                    response.Add(TorrentFields(ReadTorrent(Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray())));
                    break;
                case "addDownload[Torrent]":
                    TorrentObject torrent = _torrents[long.Parse(entries[0].SelectSingleNode("OBJECT/_object_id").InnerText)];
                    Download added = NewDownload(torrent);
                    added.State = 4;
                    response.Add(Fields(added));
                    break;
                case "getDownload[Torrent]":
                    long torrentId = long.Parse(entries[0].SelectSingleNode("OBJECT/_object_id").InnerText);
                    response.Add(Fields(_downloads.First(d => d.Torrent.Id == torrentId)));
                    break;
                case "getURLDownloader[URL]":
                    long downloaderId = NewId();
                    _urlDownloaders[downloaderId] = entries[0].InnerText;
                    response.Add(ObjectOf(downloaderId));
                    break;
                case "download":
                    response.Add(TorrentFields(ReadTorrent(new WebClient().DownloadData(_urlDownloaders[targetId]))));
                    break;
                default:
                    response.Add(new XElement("ERROR", "Unknown method " + method));
                    break;
            }
        }

        private TorrentObject ReadTorrent(byte[] data)
        {
            string name, hash;
            long size;
            Bencode.ReadTorrent(data, out name, out size, out hash);
            return NewTorrent(name, hash, size);
        }

        private static XElement ObjectOf(long id)
        {
            return new XElement("OBJECT", new XElement("_object_id", id));
        }

        private static object[] TorrentFields(TorrentObject torrent)
        {
            return new object[] { new XElement("_object_id", torrent.Id), new XElement("name", torrent.Name), new XElement("hash", torrent.Hash), new XElement("size", torrent.Size) };
        }

        /// <summary>
        /// The download's own fields first (its _object_id and name come before those of its
        /// sections), then its stats, torrent and announce_result.
        /// </summary>
        private static object[] Fields(Download d)
        {
            // health is always 1, the rate limits 0, force_start and messaging_enabled false and
            // availability only 1 or 0 by whether there are seeds, where Azureus fills these from
            // the running download.
            string[] status = { "", "Waiting", "Preparing", "Ready", "Downloading", "Seeding", "Stopping", "Stopped", "Error", "Queued" };
            return new object[]
            {
                new XElement("_object_id", d.Id),
                new XElement("complete", (d.Completed == 1000).ToString()),
                new XElement("creation_time", d.Created),
                new XElement("max_download_rate", 0),
                new XElement("max_upload_rate", 0),
                new XElement("messaging_enabled", false.ToString()),
                new XElement("name", d.Torrent.Name),
                new XElement("paused", d.Paused.ToString()),
                new XElement("persistent", true.ToString()),
                new XElement("position", d.Position),
                new XElement("force_start", false.ToString()),
                new XElement("state", d.State),
                new XElement("stats",
                    new XElement("_object_id", d.StatsId),
                    new XElement("availability", d.Seeds > 0 ? 1 : 0),
                    new XElement("status_localised", status[d.State]),
                    new XElement("share_ratio", d.Ratio),
                    new XElement("health", 1),
                    new XElement("completed", d.Completed),
                    new XElement("download_average", d.State == 4 ? d.DownSpeed : 0),
                    new XElement("downloaded", d.Downloaded),
                    new XElement("eta", d.State == 4 ? d.Eta : ""),
                    new XElement("status", status[d.State].ToUpper()),
                    new XElement("upload_average", d.State == 4 || d.State == 5 ? d.UpSpeed : 0),
                    new XElement("uploaded", d.Downloaded * d.Ratio / 1000)),
                new XElement("torrent", TorrentFields(d.Torrent)),
                new XElement("announce_result",
                    new XElement("_object_id", d.AnnounceId),
                    new XElement("seed_count", d.Seeds),
                    new XElement("non_seed_count", d.Leechers))
            };
        }
    }
}
