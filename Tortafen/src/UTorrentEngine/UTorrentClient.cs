/*
 * Talks to uTorrent's WebUI over HTTP. Connect reads the token from token.html and then makes a
 * list=1 call to check it. After that, each call through GetResponse goes through Send, which puts
 * that token in the query and adds Basic authentication and the shared cookie container.
 * UpdateData polls list=1 and builds fresh torrent and label lists, then swaps them in. The list
 * properties hand out copies of those lists. Connect has to run before other calls, because until
 * then the token part of the query is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Tortafen.UTorrentEngine
{
    /// <summary>
    /// Client of uTorrent's WebUI: every request carries Basic authentication, the GUID cookie and
    /// the token of gui/token.html.
    /// </summary>
    public class UTorrentClient : IUTorrentClient
    {
        private string _address;
        private int _port;
        private string _username;
        private string _password;
        /// <summary>
        /// Set by Connect and cleared by Disconnect; concatenating null gives an empty string, so
        /// calls made before Connect send "?token=&amp;...".
        /// </summary>
        private string _token;
        /// <summary>
        /// One container for every request, so the cookie set while token.html is read goes along
        /// with each later request together with the token.
        /// </summary>
        private CookieContainer _cookies = new CookieContainer();
        /// <summary>
        /// Hashes seen by UpdateData, so TorrentAdded fires once per hash.
        /// </summary>
        private List<string> _knownHashes = new List<string>();

        /// <summary>
        /// Taken only by UpdateData, so two polls cannot interleave their _knownHashes checks or
        /// their list swaps.
        /// </summary>
        private object lockUpdate = new object();

        private UTorrentList _torrentsAll = new UTorrentList();
        public UTorrentList TorrentsAll
        {
            get
            {
                // A new list holding the same UTorrent objects, so callers can iterate it while
                // UpdateData replaces the field.
                UTorrentList list = new UTorrentList();
                list.AddRange(_torrentsAll);
                return list;
            }
        }

        private UTorrentList _torrentsActive = new UTorrentList();
        public UTorrentList TorrentsActive
        {
            get
            {
                UTorrentList list = new UTorrentList();
                list.AddRange(_torrentsActive);
                return list;
            }
        }

        private UTorrentLabelList _labels = new UTorrentLabelList();
        public UTorrentLabelList Labels
        {
            // Returned as is; UpdateData replaces the list rather than changing it, so a reference
            // held by a caller keeps the old labels.
            get { return _labels; }
        }

        /// <summary>
        /// The WebUI's address with the user and password in it, ending with '/'.
        /// </summary>
        public string FullUrlWithAuth
        {
            get { return string.Format("http://{0}:{1}@{2}:{3}/gui/", _username, _password, _address, _port); }
        }

        public event TorrentAdded TorrentAdded;
        public event TorrentRemoved TorrentRemoved;

        public UTorrentClient(string address, int port, string username, string password)
        {
            _address = address;
            _port = port;
            _username = username;
            _password = password;
        }

        /// <summary>
        /// Reads the token; false when the WebUI cannot be reached or refuses the user.
        /// </summary>
        public bool Connect()
        {
            try
            {
                // token.html is fetched without a token; the group takes the div's text, e.g. <div
                // id='token' style='display:none;'>abc</div> yields abc.
                Match token = Regex.Match(Send("token.html", null, null), "<div id='token'[^>]*>([^<]*)</div>");
                if (!token.Success) return false;
                _token = token.Groups[1].Value;
                // The list=1 call shows whether the token and the credentials are accepted.
                return ValidateUTorrentResponse(GetResponse("list=1"));
            }
            catch (WebException)
            {
                // An unreachable host, or an HTTP error status such as 401, arrives here as a
                // WebException thrown by HttpWebRequest.GetResponse.
                return false;
            }
        }

        /// <summary>
        /// True for the WebUI's JSON reply: an object with a build and no error.
        /// </summary>
        public bool ValidateUTorrentResponse(string response)
        {
            try
            {
                // Text that is not a JSON object, e.g. "[1]" or an HTML page, throws a
                // JsonException subclass, which is caught below.
                JObject reply = JObject.Parse(response);
                return reply["build"] != null && reply["error"] == null;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        public void Disconnect()
        {
            // Only the token is dropped; the cookies and known hashes stay, so Connect can run
            // again.
            _token = null;
        }

        public void UpdateData()
        {
            lock (lockUpdate)
            {
                // Request and parse finish before any field changes, so an exception here leaves
                // the old lists in place.
                UTorrentBaseResponse response = JsonConvert.DeserializeObject<UTorrentBaseResponse>(GetResponse("list=1"));
                UTorrentList allList = new UTorrentList();
                UTorrentList activeList = new UTorrentList();
                foreach (object row in response.torrents)
                {
                    UTorrent utor = ToUTorrent((JArray)row);
                    allList.Add(utor);
                    // Odd status values count as active: 201 is added, 136 is not.
                    if ((utor.Status & 1) == 1)
                        activeList.Add(utor);
                    // Hashes are never removed from _knownHashes, so a torrent removed and later
                    // added again does not raise TorrentAdded twice; handlers run inside the lock.
                    if (!_knownHashes.Contains(utor.Hash))
                    {
                        _knownHashes.Add(utor.Hash);
                        if (TorrentAdded != null)
                            TorrentAdded(utor);
                    }
                }
                UTorrentLabelList labels = new UTorrentLabelList();
                // Each label row is [name, count]; the JSON reader gives integers as long, which
                // Convert.ToInt32 narrows.
                foreach (object[] label in response.label)
                {
                    UTorrentLabel utlabel = new UTorrentLabel();
                    utlabel.Name = (string)label[0];
                    utlabel.Count = Convert.ToInt32(label[1]);
                    labels.Add(utlabel);
                }
                // Each field is replaced whole only after both loops finish, so readers never see
                // a half-filled list.
                _torrentsActive = activeList;
                _torrentsAll = allList;
                _labels = labels;
            }
        }

        /// <summary>
        /// A row of list=1: progress and ratio come in per mille; the progress is kept in percent.
        /// </summary>
        private UTorrent ToUTorrent(JArray row)
        {
            UTorrent utorrent = new UTorrent(this);
            utorrent.Hash = (string)row[0];
            utorrent.Status = (int)row[1];
            utorrent.Name = (string)row[2];
            utorrent.Size = (long)row[3];
            // Per mille to percent: 1000 gives 100.0 and 537 gives 53.7.
            utorrent.Progress = (int)row[4] / 10.0;
            utorrent.Downloaded = (long)row[5];
            utorrent.Uploaded = (long)row[6];
            // Kept in per mille, e.g. 1500 for 1.5.
            utorrent.Ratio = (long)row[7];
            utorrent.UploadSpeed = (long)row[8];
            utorrent.DownloadSpeed = (long)row[9];
            utorrent.ETA = (long)row[10];
            utorrent.Label = (string)row[11];
            // Indexes 13, 17 and 19 to 21 are not read.
            utorrent.PeersConnected = (int)row[12];
            utorrent.SeedsConnected = (int)row[14];
            utorrent.SeedsInSwarm = (int)row[15];
            utorrent.Availability = (int)row[16];
            utorrent.Remaining = (long)row[18];
            // Empty strings become null, so callers only need to test for null.
            utorrent.StreamID = NullIfEmpty((string)row[22]);
            // Index 26 is read only when the row has more than 26 items; shorter rows leave the
            // path null.
            utorrent.TorrentSavePath = row.Count > 26 ? NullIfEmpty((string)row[26]) : null;
            return utorrent;
        }

        private static string NullIfEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }

        public string GetResponse(string request)
        {
            // Example: with token abc, GetResponse("list=1") requests /gui/?token=abc&list=1.
            return Send("?token=" + _token + "&" + request, null, null);
        }

        public string GetResponse(string request, byte[] postData, string boundary)
        {
            // The boundary must be the one the body was built with, since it is what separates the
            // parts.
            return Send("?token=" + _token + "&" + request, postData, "multipart/form-data; boundary=" + boundary);
        }

        private string Send(string request, byte[] postData, string contentType)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(string.Format("http://{0}:{1}/gui/{2}", _address, _port, request));
            webRequest.CookieContainer = _cookies;
            // Credentials go with every request instead of waiting for a challenge: user:password
            // as UTF-8, then Base64.
            webRequest.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(_username + ":" + _password));
            // Without postData the request stays a GET.
            if (postData != null)
            {
                webRequest.Method = "POST";
                webRequest.ContentType = contentType;
                using (Stream stream = webRequest.GetRequestStream())
                {
                    stream.Write(postData, 0, postData.Length);
                }
            }
            // Error statuses throw WebException here; only Connect catches it, and every other
            // caller gets the exception.
            using (WebResponse response = webRequest.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        public bool StartDownload(byte[] content, string filename, string label, string hash)
        {
            return StartDownload(content, filename, label, hash, null);
        }

        /// <summary>
        /// Adds the .torrent (add-file); a path makes it the torrent's download folder.
        /// </summary>
        public bool StartDownload(byte[] content, string filename, string label, string hash, string path)
        {
            // A fixed prefix plus the current ticks, so each upload gets its own boundary.
            string boundary = "MyTorrents" + DateTime.Now.Ticks;
            MemoryStream body = new MemoryStream();
            // A single part named torrent_file: this head, the raw .torrent bytes, then the
            // closing boundary ending in --.
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"torrent_file\"; filename=\"" + filename + "\"\r\nContent-Type: application/x-bittorrent\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            body.Write(head, 0, head.Length);
            body.Write(content, 0, content.Length);
            body.Write(tail, 0, tail.Length);
            // With a path, download_dir=0 and the escaped path are added, e.g. C:\Down becomes
            // C%3A%5CDown.
            string request = "action=add-file" + (path == null ? "" : "&download_dir=0&path=" + Uri.EscapeDataString(path));
            return Added(GetResponse(request, body.ToArray(), boundary), label, hash);
        }

        public bool StartDownload(Uri uri, string label, string hash)
        {
            // The URL is escaped so that its own query cannot mix with this one.
            return Added(GetResponse("action=add-url&s=" + Uri.EscapeDataString(uri.ToString())), label, hash);
        }

        /// <summary>
        /// Labels the added torrent when its hash is known.
        /// </summary>
        private bool Added(string response, string label, string hash)
        {
            // An invalid reply returns false before any label change.
            if (!ValidateUTorrentResponse(response)) return false;
            // A null or empty label, or a null hash, skips ChangeLabel; its reply is not checked,
            // so true means only that the add was accepted.
            if (!string.IsNullOrEmpty(label) && hash != null)
                ChangeLabel(hash, label);
            return true;
        }

        public UTorrentList TorrentsByLabel(UTorrentLabel _selectedLabel)
        {
            UTorrentList list = new UTorrentList();
            foreach (UTorrent utor in _torrentsAll)
            {
                // Uses _torrentsAll from the last UpdateData; names must match exactly, case
                // included.
                if (_selectedLabel.Name == utor.Label)
                    list.Add(utor);
            }
            return list;
        }

        public void ChangeLabel(string torrentHash, string labelName)
        {
            // The reply is ignored.
            GetResponse("action=setprops&hash=" + torrentHash + "&s=label&v=" + Uri.EscapeDataString(labelName));
        }

        /// <summary>
        /// The files of getfiles; their priority changes go through this client.
        /// </summary>
        public List<UTorrentFile> GetFiles(string torrentHash)
        {
            List<UTorrentFile> list = new List<UTorrentFile>();
            // Rows come from element 1 of files; each row is read as [name, size, downloaded,
            // priority].
            foreach (JArray row in JObject.Parse(GetResponse("action=getfiles&hash=" + torrentHash))["files"][1])
            {
                UTorrentFile file = new UTorrentFile((string)row[0], (long)row[1], (long)row[2], (int)row[3]);
                // With Client set, the file's priority methods send setprio through this client.
                file.Client = this;
                list.Add(file);
            }
            return list;
        }

        public void Start(UTorrentList torrents)
        {
            Act("start", torrents);
        }
        public void Stop(UTorrentList torrents)
        {
            Act("stop", torrents);
        }
        public void Pause(UTorrentList torrents)
        {
            Act("pause", torrents);
        }
        public void Resume(UTorrentList torrents)
        {
            // Resume maps to the WebUI's unpause action.
            Act("unpause", torrents);
        }

        private void Act(string action, UTorrentList torrents)
        {
            // One request per torrent; replies are not checked, and an exception stops the
            // requests for the remaining torrents.
            foreach (UTorrent utor in torrents)
            {
                GetResponse("action=" + action + "&hash=" + utor.Hash);
            }
        }
    }
}
