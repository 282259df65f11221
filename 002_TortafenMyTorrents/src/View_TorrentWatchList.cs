using MediaPortal.GUI.Library;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Window of the watch list.
    /// </summary>
    class View_TorrentWatchList : GUIWindow
    {
        private TorrentWatchlist _watchlist;

        public override int GetID
        {
            get { return 5685; }
            set { }
        }

        public View_TorrentWatchList(ref TorrentWatchlist watchlist)
        {
            _watchlist = watchlist;
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_WatchList.xml");
        }
    }
}
