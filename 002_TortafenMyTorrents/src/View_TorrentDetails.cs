using MediaPortal.GUI.Library;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Window of the files and details of a torrent.
    /// </summary>
    class View_TorrentDetails : GUIWindow
    {
        private string _torrentHash;

        /// <summary>
        /// Hash of the torrent the window shows.
        /// </summary>
        public string TorrentHash
        {
            get { return _torrentHash; }
            set { _torrentHash = value; }
        }

        public override int GetID
        {
            get { return 5681; }
            set { }
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_TorrentDetails.xml");
        }
    }
}
