namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Raised by TorrentEngine after each refresh of the torrent lists.
    /// </summary>
    public delegate void TorrentsUpdated();
}
