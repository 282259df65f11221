/*
 * Handler signatures that receive the one UTorrent added or removed.
 */
namespace Tortafen.UTorrentEngine
{
    public delegate void TorrentAdded(UTorrent torrent);
    public delegate void TorrentRemoved(UTorrent torrent);
}
