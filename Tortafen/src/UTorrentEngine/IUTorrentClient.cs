using System;
using System.Collections.Generic;

namespace Tortafen.UTorrentEngine
{
    /// <summary>
    /// A remote torrent client backend: uTorrent's WebUI (UTorrentClient) or Azureus
    /// (AzureusClient). The lists and labels are those read by the last UpdateData.
    /// </summary>
    public interface IUTorrentClient
    {
        UTorrentList TorrentsAll { get; }
        /// <summary>
        /// Torrents whose status has the started bit (1).
        /// </summary>
        UTorrentList TorrentsActive { get; }
        UTorrentLabelList Labels { get; }

        event TorrentAdded TorrentAdded;
        event TorrentRemoved TorrentRemoved;

        bool Connect();
        bool ValidateUTorrentResponse(string response);
        void Disconnect();
        void UpdateData();
        /// <summary>
        /// Sends a WebUI request such as "action=remove&amp;hash=H" and returns the reply text.
        /// </summary>
        string GetResponse(string request);
        /// <summary>
        /// Posts multipart data separated by boundary with the request.
        /// </summary>
        string GetResponse(string request, byte[] postData, string boundary);
        bool StartDownload(byte[] content, string filename, string label, string hash);
        bool StartDownload(Uri uri, string label, string hash);
        UTorrentList TorrentsByLabel(UTorrentLabel _selectedLabel);
        void ChangeLabel(string torrentHash, string labelName);
        List<UTorrentFile> GetFiles(string torrentHash);
        void Start(UTorrentList torrents);
        void Stop(UTorrentList torrents);
        void Pause(UTorrentList torrents);
        void Resume(UTorrentList torrents);
    }
}
