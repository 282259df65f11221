using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mime;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using Tortafen.AzureusEngine;
using Tortafen.UTorrentEngine;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// The plug-in's connection to the torrent client: the backend's session, refreshed on a
    /// timer, and its torrents as Torrent objects.
    /// </summary>
    public class TorrentEngine
    {
        private const int UpdateInterval = 3000;

        private static TorrentEngine _instance = new TorrentEngine();

        private IUTorrentClient _torrentSession;
        private bool _isConnected;
        private System.Timers.Timer _updateTimer;
        private object _updateLock = new object();
        private List<Torrent> _torrentsAll = new List<Torrent>();
        private List<Torrent> _torrentsActive = new List<Torrent>();
        private TorrentsUpdated _torrentsUpdated;

        /// <summary>
        /// Raised after each refresh; a handler added while connected is called at once with the
        /// lists already read.
        /// </summary>
        public event TorrentsUpdated TorrentsUpdated
        {
            add
            {
                _torrentsUpdated += value;
                if (_isConnected) value();
            }
            remove
            {
                _torrentsUpdated -= value;
            }
        }

        public static TorrentEngine Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The backend's client; it exists, empty, even when the connection failed.
        /// </summary>
        public IUTorrentClient TorrentSession
        {
            get { return _torrentSession; }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
        }

        public List<Torrent> TorrentsAll
        {
            get { return new List<Torrent>(_torrentsAll); }
        }

        public List<Torrent> TorrentsActive
        {
            get { return new List<Torrent>(_torrentsActive); }
        }

        /// <summary>
        /// Creates the backend's session and connects it; when connected, the torrents are read
        /// at once and then on a timer.
        /// </summary>
        /// <returns>Whether the backend connected</returns>
        public static bool Initialize(string server, int port, string user, string password, Backend backend)
        {
            TorrentEngine engine = Instance();
            if (engine._updateTimer != null)
            {
                engine._updateTimer.Stop();
            }
            engine._torrentsAll = new List<Torrent>();
            engine._torrentsActive = new List<Torrent>();
            if (backend == Backend.Azureus)
                engine._torrentSession = new AzureusClient(server, port, user, password);
            else
                engine._torrentSession = new UTorrentClient(server, port, user, password);
            try
            {
                engine._isConnected = engine._torrentSession.Connect();
            }
            catch (Exception ex)
            {
                Log.Instance().Print(ex);
                engine._isConnected = false;
            }
            if (engine._isConnected)
            {
                engine.UpdateData();
                engine._updateTimer = new System.Timers.Timer(UpdateInterval);
                engine._updateTimer.Elapsed += delegate { engine.UpdateData(); };
                engine._updateTimer.Start();
            }
            return engine._isConnected;
        }

        /// <summary>
        /// Refreshes the session and the lists, then raises TorrentsUpdated; one refresh at a
        /// time.
        /// </summary>
        public void UpdateData()
        {
            lock (_updateLock)
            {
                try
                {
                    _torrentSession.UpdateData();
                    List<Torrent> all = new List<Torrent>();
                    foreach (UTorrent utorrent in _torrentSession.TorrentsAll)
                    {
                        all.Add(new Torrent(utorrent));
                    }
                    List<Torrent> active = new List<Torrent>();
                    foreach (UTorrent utorrent in _torrentSession.TorrentsActive)
                    {
                        active.Add(new Torrent(utorrent));
                    }
                    _torrentsAll = all;
                    _torrentsActive = active;
                    if (_torrentsUpdated != null)
                    {
                        _torrentsUpdated();
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance().Print(ex);
                }
            }
        }

        /// <summary>
        /// The torrent of the last refresh with the hash, or null.
        /// </summary>
        public Torrent TorrentByHash(string hash)
        {
            return _torrentsAll.Find(t => t.uTorrent.Hash == hash);
        }

        /// <summary>
        /// Fetches the .torrent (with the site's cookie, and Basic credentials when a user is
        /// given) and hands it to the client; on uTorrent a folder is the torrent's download
        /// folder.
        /// </summary>
        /// <param name="id">The site's id of the torrent, for the caller's reference</param>
        /// <returns>Whether the client took the torrent</returns>
        public bool StartDownloading(string url, string label, bool notify, string cookie, object id, string user, string password, string folder)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (!string.IsNullOrEmpty(cookie))
                    request.Headers[HttpRequestHeader.Cookie] = cookie;
                if (!string.IsNullOrEmpty(user))
                    request.Credentials = new NetworkCredential(user, password);
                byte[] content;
                string filename;
                using (WebResponse response = request.GetResponse())
                using (MemoryStream stream = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(stream);
                    content = stream.ToArray();
                    string disposition = response.Headers["Content-Disposition"];
                    filename = disposition != null ? new ContentDisposition(disposition).FileName : Path.GetFileName(new Uri(url).LocalPath);
                }
                bool started;
                if (!string.IsNullOrEmpty(folder) && _torrentSession is UTorrentClient)
                    started = ((UTorrentClient)_torrentSession).StartDownload(content, filename, label, null, folder);
                else
                    started = _torrentSession.StartDownload(content, filename, label, null);
                Log.Instance().Print(string.Format("{0}: {1}", started ? "Download started" : "Download refused", url));
                if (notify)
                {
                    GUIDialogNotify dlg = (GUIDialogNotify)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_NOTIFY);
                    dlg.Reset();
                    dlg.SetHeading(started ? "Download started" : "Download refused");
                    dlg.SetText(filename);
                    dlg.DoModal(GUIWindowManager.ActiveWindow);
                }
                return started;
            }
            catch (Exception ex)
            {
                Log.Instance().Print(string.Format("Download failed: {0}", url));
                Log.Instance().Print(ex);
                return false;
            }
        }
    }
}
