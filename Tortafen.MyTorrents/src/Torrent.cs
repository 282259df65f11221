using Tortafen.UTorrentEngine;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// One torrent of the client, and what the plug-in does with it through the client's session.
    /// </summary>
    public class Torrent
    {
        private UTorrent _uTorrent;

        public Torrent(UTorrent utorrent)
        {
            _uTorrent = utorrent;
        }

        public UTorrent uTorrent
        {
            get { return _uTorrent; }
        }

        public string Name
        {
            get { return _uTorrent.Name; }
        }
        /// <summary>
        /// Percent done.
        /// </summary>
        public double Progress
        {
            get { return _uTorrent.Progress; }
        }
        /// <summary>
        /// Share ratio in per mille.
        /// </summary>
        public long Ratio
        {
            get { return _uTorrent.Ratio; }
        }
        public long DownloadSpeed
        {
            get { return _uTorrent.DownloadSpeed; }
        }
        public long UploadSpeed
        {
            get { return _uTorrent.UploadSpeed; }
        }

        public string fETA
        {
            get { return UnitConvert.TimeToString(_uTorrent.ETA); }
        }
        public string fSize
        {
            get { return UnitConvert.SizeToString(_uTorrent.Size); }
        }
        /// <summary>
        /// Seeds connected (seeds in the swarm).
        /// </summary>
        public string fSeeds
        {
            get { return string.Format("{0} ({1})", _uTorrent.SeedsConnected, _uTorrent.SeedsInSwarm); }
        }
        public string fPeers
        {
            get { return _uTorrent.PeersConnected.ToString(); }
        }
        public string fUploadSpeed
        {
            get { return UnitConvert.TransferSpeedToString(_uTorrent.UploadSpeed); }
        }
        public string fDownloadSpeed
        {
            get { return UnitConvert.TransferSpeedToString(_uTorrent.DownloadSpeed); }
        }

        /// <summary>
        /// The started bit (1) of the status.
        /// </summary>
        public bool Started()
        {
            return (_uTorrent.Status & 1) == 1;
        }

        /// <summary>
        /// The paused bit (32) of the status.
        /// </summary>
        public bool Paused()
        {
            return (_uTorrent.Status & 32) == 32;
        }

        public void Start()
        {
            _uTorrent.Client.Start(new UTorrentList { _uTorrent });
        }

        public void Stop()
        {
            _uTorrent.Client.Stop(new UTorrentList { _uTorrent });
        }

        public void Pause()
        {
            _uTorrent.Client.Pause(new UTorrentList { _uTorrent });
        }

        public void Resume()
        {
            _uTorrent.Client.Resume(new UTorrentList { _uTorrent });
        }

        /// <summary>
        /// Removes the torrent from the client, with its files when removeData is set.
        /// </summary>
        public void Remove(bool removeData)
        {
            _uTorrent.Client.GetResponse(string.Format("action={0}&hash={1}", removeData ? "removedata" : "remove", _uTorrent.Hash));
        }
    }
}
