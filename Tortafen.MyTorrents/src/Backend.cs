namespace Tortafen.MyTorrents
{
    /// <summary>
    /// The torrent client that the plug-in drives.
    /// </summary>
    public enum Backend
    {
        uTorrent,
        Azureus
    }
}
