using Tortafen.MediaPortalExt;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Menu entry that resumes a torrent.
    /// </summary>
    public class MenuItem_ResumeTorrent : IMenuItem
    {
        private Torrent _torrent;

        public MenuItem_ResumeTorrent(Torrent torrent)
        {
            _torrent = torrent;
        }

        public string Label
        {
            get { return "Resume"; }
        }

        /// <summary>
        /// Acts on the torrent passed to the constructor. The entry holds no other state.
        /// </summary>
        public void Act()
        {
            _torrent.Resume();
        }
    }
}
