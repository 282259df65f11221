using System.Collections.Generic;

namespace Tortafen.UTorrentEngine
{
    /// <summary>
    /// List of torrents that can be searched by hash.
    /// </summary>
    public class UTorrentList : List<UTorrent>
    {
        /// <summary>
        /// Returns the torrent with the hash, or null when the list has none.
        /// </summary>
        public UTorrent TorrentByHash(string hash)
        {
            foreach (UTorrent torrent in this)
            {
                if (torrent.Hash == hash)
                {
                    return torrent;
                }
            }
            return null;
        }
    }
}
