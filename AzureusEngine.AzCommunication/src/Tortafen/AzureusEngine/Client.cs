/*
 * Connects the IUTorrentClient interface to a remote Azureus client, with all network work going
 * through one Az_Protocol object. UpdateData pulls the download list and turns each Download into
 * a UTorrent with toUtorrent. It then rebuilds the all, active and label lists and raises
 * TorrentAdded or TorrentRemoved by comparing hashes with the previous snapshot. The command
 * methods find their Download through torrentMapping, so they only reach hashes that UpdateData or
 * the Uri form of StartDownload has mapped. TorrentDownloader sends an XML "download" call and
 * builds a Torrent from the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Tortafen.UTorrentEngine;
using AzureusEngine.AzCommunication;

namespace Tortafen.AzureusEngine {
    public class AzureusClient: IUTorrentClient {
        private string _address;
        private int _port;
        private string _username;
        private string _password;
        private Az_Protocol prot;
        /// <summary>
        /// hash to torrent object mapping
        /// </summary>
        private Dictionary<string, Download> torrentMapping = new Dictionary<string, Download>();

        /// <summary>
        /// Only UpdateData takes this lock, so two refreshes cannot interleave; the command methods
        /// read torrentMapping without it.
        /// </summary>
        private object lockUpdate = new object();

        private UTorrentList _torrentsAll = new UTorrentList();
        /// <summary>
        /// Hands out a copy, so callers can iterate it safely while UpdateData swaps _torrentsAll
        /// for a new list.
        /// </summary>
        public UTorrentList TorrentsAll {
            get {
                UTorrentList list = new UTorrentList();
                list.AddRange(_torrentsAll);
                return list;
            }
        }

        private UTorrentList _torrentsActive = new UTorrentList();
        public UTorrentList TorrentsActive {
            get {
                UTorrentList list = new UTorrentList();
                list.AddRange(_torrentsActive);
                return list;
            }
        }

        private UTorrentLabelList _labels = new UTorrentLabelList();
        /// <summary>
        /// Returns the live list object, but UpdateData replaces _labels wholesale rather than
        /// editing it, so a caller keeps the old snapshot.
        /// </summary>
        public UTorrentLabelList Labels {
            get {
                return _labels;
            }
        }

        public event TorrentAdded TorrentAdded;
        public event TorrentRemoved TorrentRemoved;

        public AzureusClient(string address, int port, string username, string password) {
            _address = address;
            _port = port;
            _username = username;
            _password = password;
            // The protocol object is created once here; the port is passed to it as a string.
            prot = new Az_Protocol(address, port.ToString());
        }

        public bool Connect() {
            return prot.InitConnection();
        }

        public bool ValidateUTorrentResponse(string response) {
            return true;
        }

        /// <summary>
        /// Only clears the stored address; prot is left as it is and keeps serving later calls.
        /// </summary>
        public void Disconnect() {
            _address = null;
        }

        /// <summary>
        /// Fills a UTorrent from one Download. The cast binds to the stat before the
        /// multiplications by 1024 * 1024, so the scaling to bytes runs in long arithmetic.
        /// </summary>
        private UTorrent toUtorrent( Download download ) {
            UTorrent utorrent = new UTorrent(this);
            utorrent.Availability = (int)download.Stats.Availabilty;
            utorrent.Downloaded = (long)download.Stats.Downloaded * 1024 * 1024;
            utorrent.DownloadSpeed = (long)download.Stats.DownloadAverage;
            // ETA is parsed only while downloading. For example "1d 2h 3m 4s" gives 86400 + 7200 +
            // 180 + 4 = 93784 seconds; any other state or an empty text gives 0.
            if (download.Stats.ETA == "") {
                utorrent.ETA = 0;
            } else {
                if (download.State == DownloadState.ST_DOWNLOADING) {
                    string[] splitted = download.Stats.ETA.Split(' ');
                    int days = 0, hrs = 0, min = 0, sec = 0;
                    foreach (string part in splitted) {
                        if (part.Contains(@"d"))
                            days = Convert.ToInt32(part.Replace(@"d",""));
                        if (part.Contains(@"m"))
                            min = Convert.ToInt32(part.Replace(@"m", ""));
                        if (part.Contains(@"h"))
                            hrs = Convert.ToInt32(part.Replace(@"h", ""));
                        if (part.Contains(@"s"))
                            sec = Convert.ToInt32(part.Replace(@"s", ""));
                    }
                    // TimeSpan normalises oversized parts, so "90m" becomes 1 h 30 m and still
                    // sums to 5400 seconds.
                    TimeSpan time = new TimeSpan(days, hrs, min, sec, 0);
                    utorrent.ETA = time.Days * 24 * 3600 + 3600 * time.Hours + time.Minutes * 60 + time.Seconds;
                } else
                    utorrent.ETA = 0;
            }
            // Maps the state to a numeric status. States not listed here leave Status as the
            // UTorrent constructor set it, and 1 is the value UpdateData treats as active.
            if (download.State == DownloadState.ST_DOWNLOADING || download.State == DownloadState.ST_SEEDING) {
                utorrent.Status = 1;
            }
            if (download.State == DownloadState.ST_PREPARING) {
                utorrent.Status = 2;
            }
            if (download.State == DownloadState.ST_QUEUED) {
                utorrent.Status = 64;
            }
            if (download.State == DownloadState.ST_READY) {
                utorrent.Status = 8;
            }
            if (download.State == DownloadState.ST_STOPPED || DownloadState.ST_STOPPING == download.State) {
                utorrent.Status = 32;
            }
            if (download.State == DownloadState.ST_ERROR) {
                utorrent.Status = 16;
            }
            utorrent.Hash = download.Torrent.Hash;
            utorrent.Label = download.Category;
            utorrent.Name = download.Torrent.Name;
            // Peer and seed figures come from the scrape result, not from live connections;
            // SeedsInSwarm is fixed at 0.
            utorrent.PeersConnected = download.Scrape_Result.Seeders + download.Scrape_Result.Leechers;
            utorrent.Progress = download.Stats.Completed;
            // The ratio is stored in thousandths, so a share ratio of 1.2346 becomes 1235.
            utorrent.Ratio = (long)Math.Round(download.Stats.Share_Ratio * 1000);
            utorrent.Remaining = download.Remaining;
            utorrent.SeedsConnected = download.Scrape_Result.Seeders;
            utorrent.SeedsInSwarm = 0;
            utorrent.Size = (long)download.Torrent.Size * 1024 * 1024;
            utorrent.Uploaded = (long)download.Stats.Uploaded * 1024 * 1024;
            utorrent.UploadSpeed = (long)download.Stats.UploadAverage;
            return utorrent;
        }

        /// <summary>
        /// Refreshes the remote state, then builds fresh lists and label counts in one pass over
        /// the downloads before comparing them with the previous snapshot.
        /// </summary>
        public void UpdateData() {
            lock(lockUpdate) {
                prot.DownloadManager.Update();

                UTorrentList allList = new UTorrentList();
                UTorrentList activeList = new UTorrentList();
                Dictionary<String, int> labelCount = new Dictionary<string,int>();
                
                foreach (Download down in prot.DownloadManager.Downloads ) {
                    UTorrent utor = toUtorrent(down);

                    if (labelCount.ContainsKey(utor.Label))
                        labelCount[utor.Label] += 1;
                    else
                        labelCount.Add(utor.Label, 1);
                    allList.Add(utor);
                    // TorrentAdded fires once per hash, the first time it is seen. A hash that
                    // leaves the download list is unmapped below and raises TorrentRemoved.
                    if (!torrentMapping.ContainsKey(utor.Hash)) {
                        torrentMapping.Add(utor.Hash, down);
                        
                        if (TorrentAdded != null) {
                            TorrentAdded(utor);
                        }
                    }
                    // Only status 1 (downloading or seeding) goes to the active list.
                    if (utor.Status == 1)
                        activeList.Add(utor);
                }

                // Deleting every hash still present from the old list leaves only the torrents
                // that vanished, and the loop below unmaps them and reports them. The old list is
                // changed in place here, which TorrentsAll callers never see because they hold
                // copies.
                foreach (UTorrent utor in allList) {
                    UTorrent utorrent = _torrentsAll.TorrentByHash(utor.Hash);
                    if (utorrent != null) {
                        _torrentsAll.Remove(utorrent);
                    }
                }
                foreach (UTorrent utor in _torrentsAll) {
                    torrentMapping.Remove(utor.Hash);
                    if (TorrentRemoved != null) {
                        TorrentRemoved(utor);
                    }
                }

                // The new lists replace the old ones only after the removal events have fired.
                _torrentsActive = activeList;
                _torrentsAll = allList;

                // Labels are rebuilt from the counts alone, so a label with no torrents left drops
                // out.
                UTorrentLabelList listnew = new UTorrentLabelList();
                foreach (string label in labelCount.Keys) {
                    UTorrentLabel utlabel = new UTorrentLabel();
                    utlabel.Name = label;
                    utlabel.Count = labelCount[label];

                    listnew.Add(utlabel);
                }
                _labels = listnew;
            }
            
        }
        
        /// <summary>
        /// Takes everything after the first "hash=" as the hash, so the hash must be the last
        /// parameter: "action=stop&amp;hash=ABC" gives "ABC". The actions are matched by substring.
        /// </summary>
        public string GetResponse(string request) {
            
            string hash = request.Substring(request.IndexOf("hash=")).Replace("hash=", "");
            if (request.Contains("remove")) {
                // "removedata&" does not contain "remove&", so only one of the two remove branches
                // runs: the first removes with data, the second without.
                if (request.Contains("removedata&")) {
                    if (torrentMapping.ContainsKey(hash)) {
                        torrentMapping[hash].Remove(true);
                    }
                }
                if (request.Contains("remove&")) {
                    if (torrentMapping.ContainsKey(hash)) {
                        torrentMapping[hash].Remove(false);
                    }
                }
            }
            // "unpause" is handled as a start; the pause branch below excludes it because
            // "unpause" also contains "pause".
            if (request.Contains("start") || request.Contains("unpause")) {
                    
                if (torrentMapping.ContainsKey(hash )) {
                    torrentMapping[hash ].Start();
                }
            }
            if (request.Contains("stop")) {
                    
                if (torrentMapping.ContainsKey(hash )) {
                    torrentMapping[hash].Stop();
                }
            }
            if (request.Contains("pause") && !request.Contains("unpause")) {

                if (torrentMapping.ContainsKey(hash)) {
                    torrentMapping[hash].Pause();
                }
            }
            
            // Every action returns an empty response.
            return "";
        }
        public string GetResponse(string request, byte[] postData, string boundary) {
            
            return "";
        }
        /// <summary>
        /// Any exception while building or adding the torrent gives false. The new download is not
        /// mapped here and shows up through TorrentAdded on the next UpdateData.
        /// </summary>
        public bool StartDownload(byte[] content, string filename, string label, string hash) {
            try {
                Torrent torrent =  prot.TorrentManager.createFromBEncodedData(content);
                Download down = prot.DownloadManager.AddDownload(torrent);
                down.Category = label;
            } catch (Exception) {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Uses string.CompareTo, a culture-sensitive comparison, against the latest snapshot from
        /// UpdateData.
        /// </summary>
        public UTorrentList TorrentsByLabel(UTorrentLabel _selectedLabel) {
            UTorrentList list = new UTorrentList();
            foreach (UTorrent utor in _torrentsAll) {
                if (_selectedLabel.Name.CompareTo(utor.Label) == 0) {
                    list.Add(utor);
                }
            }
            return list;
        }

        /// <summary>
        /// An unknown hash is ignored, and the label counts change only on the next UpdateData.
        /// </summary>
        public void ChangeLabel(string torrentHash, string labelName) {
            if (torrentMapping.ContainsKey(torrentHash)) {
                Download down = torrentMapping[torrentHash];
                down.Category = labelName;
            }
        }

        /// <summary>
        /// Returns null for an unmapped hash. Otherwise it returns one entry that describes the
        /// whole torrent, built from the converted name, size and downloaded bytes plus the
        /// download's Rank.
        /// </summary>
        public List<UTorrentFile> GetFiles(string torrentHash) {
            List<UTorrentFile> list = new List<UTorrentFile>();
            if (!torrentMapping.ContainsKey(torrentHash))
                return null;
            Download download = torrentMapping[torrentHash];
            UTorrent tor = toUtorrent(download);
            list.Add(new UTorrentFile(tor.Name, tor.Size, tor.Downloaded, download.Rank));
            return list;
        }
        /// <summary>
        /// Unlike the byte form, this maps the hash and raises TorrentAdded at once, so the next
        /// UpdateData finds it mapped and does not raise it again. Exceptions from fetching the URL
        /// propagate.
        /// </summary>
        public bool StartDownload(Uri uri, string label, string hash) {
            TorrentDownloader torrentDownloader = prot.TorrentManager.GetURLDownloader(uri.ToString());
            Torrent torrent = torrentDownloader.Download();
            Download down = prot.DownloadManager.AddDownload(torrent);
            if ( down == null )
                return false;
            // An empty label leaves the category as the download was created.
            if ( label != "" )
                down.Category = label;
            torrentMapping[down.Torrent.Hash] = down;
            if (TorrentAdded != null)
                TorrentAdded(toUtorrent(down));
            return true;
        }

        /// <summary>
        /// Hashes missing from torrentMapping are skipped silently; Stop, Pause and Resume below do
        /// the same.
        /// </summary>
        public void Start(UTorrentList torrents) {
            foreach (UTorrent utor in torrents) {
                if (torrentMapping.ContainsKey(utor.Hash)) {
                    Download down = torrentMapping[utor.Hash];
                    down.Start();
                }
            }
        }
        public void Stop(UTorrentList torrents) {
            foreach (UTorrent utor in torrents) {
                if (torrentMapping.ContainsKey(utor.Hash)) {
                    Download down = torrentMapping[utor.Hash];
                    down.Stop();
                }
            }
        }
        public void Pause(UTorrentList torrents) {
            foreach (UTorrent utor in torrents) {
                if (torrentMapping.ContainsKey(utor.Hash)) {
                    Download down = torrentMapping[utor.Hash];
                    down.Pause();
                }
            }
        }
        /// <summary>
        /// Resuming is the same Start call that Start and a GetResponse "unpause" use.
        /// </summary>
        public void Resume(UTorrentList torrents) {
            foreach (UTorrent utor in torrents) {
                if (torrentMapping.ContainsKey(utor.Hash)) {
                    Download down = torrentMapping[utor.Hash];
                    down.Start();
                }
            }
        }

    }
}
namespace AzureusEngine.AzCommunication {
    /// <summary>
    /// Is built internally from a stream and the protocol object, which Download needs for request
    /// creation, the connection ID and request IDs.
    /// </summary>
    public class TorrentDownloader: Singleton {
        private Az_Protocol prot;

        internal TorrentDownloader(System.IO.Stream stream, Az_Protocol prot)
            : base(stream) {
                this.prot = prot;
        }
        public Torrent Download() {
            System.Net.HttpWebRequest request = prot.CreateRequest();
            System.IO.Stream stream = request.GetRequestStream();

            // The request body is an ISO-8859-1 XML document that names the remote object by objID
            // and calls its "download" method.
            System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(stream, Encoding.GetEncoding("ISO-8859-1"));
            writer.WriteStartDocument();
            writer.WriteStartElement("REQUEST");
            writer.WriteStartElement("OBJECT");
            writer.WriteElementString("_object_id", objID);
            writer.WriteEndElement();
            writer.WriteElementString("METHOD", "download");
            writer.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            writer.WriteElementString("REQUEST_ID", prot.IDGenerator());
            writer.WriteEndElement();
            writer.WriteEndDocument();
            // Closing the writer ends the request body; it has to come before GetResponse sends
            // the request.
            writer.Close();

            // The Torrent is built straight from the HTTP response stream.
            return new Torrent(request.GetResponse().GetResponseStream() );
        }
    }
}
