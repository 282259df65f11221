namespace Tortafen.UTorrentEngine
{
    /// <summary>
    /// One torrent as the client reports it.
    /// </summary>
    public class UTorrent
    {
        private IUTorrentClient _client;
        private string _hash;
        private int _status;
        private string _name;
        private long _size;
        private double _progress;
        private long _downloaded;
        private long _uploaded;
        private long _ratio;
        private long _uploadSpeed;
        private long _downloadSpeed;
        private long _eta;
        private string _label;
        private int _peersConnected;
        private int _seedsConnected;
        private int _seedsInSwarm;
        private int _availability;
        private long _remaining;
        private string _streamID;
        private string _torrentSavePath;

        /// <summary>
        /// The client that reported this torrent.
        /// </summary>
        public IUTorrentClient Client
        {
            get { return _client; }
        }
        public string Hash
        {
            get { return _hash; }
            set { _hash = value; }
        }
        /// <summary>
        /// Status bits: 1 started, 2 checking, 4 start after check, 8 checked, 16 error, 32 paused,
        /// 64 queued, 128 loaded.
        /// </summary>
        public int Status
        {
            get { return _status; }
            set { _status = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Bytes.
        /// </summary>
        public long Size
        {
            get { return _size; }
            set { _size = value; }
        }
        /// <summary>
        /// Percent done, 0 to 100.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            set { _progress = value; }
        }
        public long Downloaded
        {
            get { return _downloaded; }
            set { _downloaded = value; }
        }
        public long Uploaded
        {
            get { return _uploaded; }
            set { _uploaded = value; }
        }
        /// <summary>
        /// Share ratio in per mille: 1500 is 1.5.
        /// </summary>
        public long Ratio
        {
            get { return _ratio; }
            set { _ratio = value; }
        }
        /// <summary>
        /// Bytes a second.
        /// </summary>
        public long UploadSpeed
        {
            get { return _uploadSpeed; }
            set { _uploadSpeed = value; }
        }
        /// <summary>
        /// Bytes a second.
        /// </summary>
        public long DownloadSpeed
        {
            get { return _downloadSpeed; }
            set { _downloadSpeed = value; }
        }
        /// <summary>
        /// Seconds left.
        /// </summary>
        public long ETA
        {
            get { return _eta; }
            set { _eta = value; }
        }
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }
        public int PeersConnected
        {
            get { return _peersConnected; }
            set { _peersConnected = value; }
        }
        public int SeedsConnected
        {
            get { return _seedsConnected; }
            set { _seedsConnected = value; }
        }
        public int SeedsInSwarm
        {
            get { return _seedsInSwarm; }
            set { _seedsInSwarm = value; }
        }
        public int Availability
        {
            get { return _availability; }
            set { _availability = value; }
        }
        /// <summary>
        /// Bytes left.
        /// </summary>
        public long Remaining
        {
            get { return _remaining; }
            set { _remaining = value; }
        }
        /// <summary>
        /// The client's stream id for the WebUI proxy, or null when it has none.
        /// </summary>
        public string StreamID
        {
            get { return _streamID; }
            set { _streamID = value; }
        }
        /// <summary>
        /// Folder of the torrent's files, or null when the client gives none.
        /// </summary>
        public string TorrentSavePath
        {
            get { return _torrentSavePath; }
            set { _torrentSavePath = value; }
        }

        public UTorrent(IUTorrentClient client)
        {
            _client = client;
        }
    }
}
