using MediaPortal.GUI.Library;
using Tortafen.UTorrentEngine;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Window of the session's active torrents. Selecting one opens its details, and the context
    /// menu and the way back are those of Window_TorrentList.
    /// </summary>
    class Window_ActiveTorrentList : Window_TorrentList
    {
        public override int GetID
        {
            get { return (int)Window.WINDOW_MYTORRENTS_ACTIVETORRENTS; }
            set { }
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_ActiveTorrentList.xml");
        }

        /// <summary>
        /// Lists the active torrents with their progress, like the home window; called on each
        /// refresh of TorrentEngine.
        /// </summary>
        protected override void UpdateTorrentList(bool timed)
        {
            if (torrentList == null) return;
            int foci = torrentList.SelectedListItemIndex;
            torrentList.Clear();
            foreach (UTorrent torrent in TorrentEngine.Instance().TorrentSession.TorrentsActive)
            {
                GUIListItem item = new GUIListItem(string.Format("{0} ({1:F2}%)", torrent.Name, torrent.Progress));
                item.AlbumInfoTag = torrent;
                torrentList.Add(item);
            }
            if (torrentList.ListItems.Count == 0)
            {
                torrentList.Add(new GUIListItem("No torrents."));
            }
            GUIPropertyManager.SetProperty("#MyTorrents.Count", string.Format("{0}", torrentList.ListItems.Count));
            torrentList.SelectedListItemIndex = foci;
        }
    }
}
