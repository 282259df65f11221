using Tortafen.MediaPortalExt;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Menu entry that pauses a torrent.
    /// </summary>
    public class MenuItem_PauseTorrent : IMenuItem
    {
        private Torrent _torrent;

        public MenuItem_PauseTorrent(Torrent torrent)
        {
            _torrent = torrent;
        }

        public string Label
        {
            get { return "Pause"; }
        }

        /// <summary>
        /// Acts on the torrent given when the entry was made. The entry holds no other state.
        /// </summary>
        public void Act()
        {
            _torrent.Pause();
        }
    }
}
