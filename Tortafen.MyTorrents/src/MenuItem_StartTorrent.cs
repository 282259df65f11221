using Tortafen.MediaPortalExt;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Menu entry that starts a torrent.
    /// </summary>
    public class MenuItem_StartTorrent : IMenuItem
    {
        private Torrent _torrent;

        public MenuItem_StartTorrent(Torrent torrent)
        {
            _torrent = torrent;
        }

        public string Label
        {
            get { return "Start"; }
        }

        /// <summary>
        /// Acts on the torrent passed to the constructor. The entry keeps no other state.
        /// </summary>
        public void Act()
        {
            _torrent.Start();
        }
    }
}
