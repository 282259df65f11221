namespace Tortafen.UTorrentEngine
{
    /// <summary>
    /// File priorities as the WebUI numbers them.
    /// </summary>
    public enum UFilePriority
    {
        DoNotDownload = 0,
        Low = 1,
        Normal = 2,
        High = 3
    }
}
