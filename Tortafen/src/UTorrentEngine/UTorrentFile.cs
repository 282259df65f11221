/*
 * Holds a torrent file's name, size, downloaded bytes and priority as plain properties. When a
 * client has been attached through the internal Client property, it also sends priority changes to
 * the WebUI. The four Set methods all go through SetPriority. The caller passes the torrent's hash
 * and the file's index, because the file stores neither.
 */
namespace Tortafen.UTorrentEngine
{
    /// <summary>
    /// One file of a torrent. A file made by UTorrentClient sends its priority changes through
    /// that client; a file made without a client (AzureusClient's) ignores them.
    /// </summary>
    public class UTorrentFile
    {
        private string _filename;
        private long _filesize;
        private long _downloaded;
        private int _priority;
        /// <summary>
        /// Null unless set after construction, as UTorrentClient.GetFiles does.
        /// </summary>
        private IUTorrentClient _client;

        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }
        public long Filesize
        {
            get { return _filesize; }
            set { _filesize = value; }
        }
        public long Downloaded
        {
            get { return _downloaded; }
            set { _downloaded = value; }
        }
        /// <summary>
        /// A UFilePriority value.
        /// </summary>
        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
        internal IUTorrentClient Client
        {
            get { return _client; }
            set { _client = value; }
        }

        public UTorrentFile(string name, long size, long downloaded, int priority)
        {
            _filename = name;
            _filesize = size;
            _downloaded = downloaded;
            _priority = priority;
        }

        public void SetHighPriority(string hash, int index)
        {
            SetPriority(hash, index, UFilePriority.High);
        }
        public void SetNormalPriority(string hash, int index)
        {
            SetPriority(hash, index, UFilePriority.Normal);
        }
        public void SetLowPriority(string hash, int index)
        {
            SetPriority(hash, index, UFilePriority.Low);
        }
        public void SetDoNotDownload(string hash, int index)
        {
            SetPriority(hash, index, UFilePriority.DoNotDownload);
        }

        private void SetPriority(string hash, int index, UFilePriority priority)
        {
            // Without a client nothing is sent, and Priority keeps its old value.
            if (_client == null) return;
            // p is the enum's integer value; e.g. hash abc, index 2 and Low send
            // action=setprio&hash=abc&p=(Low as int)&f=2.
            _client.GetResponse(string.Format("action=setprio&hash={0}&p={1}&f={2}", hash, (int)priority, index));
            // Updated only after GetResponse returns, so a thrown WebException leaves the stored
            // priority unchanged.
            _priority = (int)priority;
        }
    }
}
