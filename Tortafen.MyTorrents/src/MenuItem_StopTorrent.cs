using Tortafen.MediaPortalExt;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Menu entry that stops a torrent.
    /// </summary>
    public class MenuItem_StopTorrent : IMenuItem
    {
        private Torrent _torrent;

        public MenuItem_StopTorrent(Torrent torrent)
        {
            _torrent = torrent;
        }

        public string Label
        {
            get { return "Stop"; }
        }

        /// <summary>
        /// Acts on the torrent given at construction. The entry holds nothing else.
        /// </summary>
        public void Act()
        {
            _torrent.Stop();
        }
    }
}
