using System;
using System.Linq;
using MediaPortal.GUI.Library;
using Tortafen.MyTorrents;
using Xunit;

namespace MyTorrents.Tests
{
    public class SearchRssTests : PluginHost
    {
        private static int Added(string name)
        {
            // Refreshes the engine before counting, so a torrent that was just sent is included
            // and each duplicate of a name counts separately.
            TorrentEngine.Instance().UpdateData();
            return TorrentEngine.Instance().TorrentsAll.Count(t => t.Name == name);
        }

        [Fact]
        public void SearchesInTheSortsOrderAndSendsTheChosenResultToTheClient()
        {
            StartHost("uTorrent", 8092);
            // Button 4 opens the search window, and button 6 asks for a term.
            Do("click 4", "click 6", "ubuntu");
            Assert.Equal(new[] { "Ubuntu 24.04 Desktop amd64 | 5.69 GB, seeds 950, leechers 40", "Ubuntu 22.04 Server amd64 | 1.99 GB, seeds 310, leechers 75",
                "Kubuntu 24.04 Desktop amd64 | 3.95 GB, seeds 120, leechers 150" }, Rows());
            // Sort choice 3 is Size, which moves Kubuntu at 3.95 GB ahead of the 1.99 GB server
            // image.
            Assert.Contains("  1. Seeds\n  2. Leechers\n  3. Size\n  4. Date\n", Do("click 3", "3"));
            Assert.Equal("Kubuntu 24.04 Desktop amd64 | 3.95 GB, seeds 120, leechers 150", Rows()[1]);
            Assert.Contains("[notify] Download started: 3.torrent\n", Do("select 1", "click 5", "y"));
            // The client already held this torrent, so the count becomes 2.
            Assert.Equal(2, Added("Kubuntu 24.04 Desktop amd64"));
            // Button 2 with answer 2 switches to the second site, whose search for debian finds
            // Private Debian 12 Live.
            Assert.Contains("[notify] Download started: 31.torrent\n", Do("click 2", "2", "click 6", "debian", "select 0", "click 5", "y"));
            Assert.Equal(1, Added("Private Debian 12 Live"));
        }

        [Fact]
        public void TheHomeWindowOpenedWithATermLandsOnItsResults()
        {
            StartHost("uTorrent", 8092);
            // Activating the home window with a term lands on the results window, 5682, with that
            // term already searched.
            GUIWindowManager.ActivateWindow(5678, "sintel");
            Assert.Equal(5682, GUIWindowManager.ActiveWindow);
            Assert.Equal(new[] { "Sintel 4K | 4.30 GB, seeds 55, leechers 21" }, Rows());
        }

        [Fact]
        public void NoMatchesOrNoSiteLeaveTheNoResultsRow()
        {
            StartHost("uTorrent", 8092);
            Do("click 4", "click 6", "no such torrent");
            Assert.Equal(new[] { "No results. | " }, Rows());
            StopServers();
            Assert.Contains("[notify] Search failed: ", Do("click 6", "ubuntu"));
            Assert.Equal(new[] { "No results. | " }, Rows());
            Assert.Contains(Log.Instance().Lines, l => l.Contains("WebException"));
        }

        [Fact]
        public void AFetchThatFailsReturnsFalseAndIsLogged()
        {
            StartHost("uTorrent", 8092);
            // The address gives no torrent, so StartDownloading returns false and the failed
            // address is logged.
            Assert.False(TorrentEngine.Instance().StartDownloading("http://127.0.0.1:8091/download/999", "", true, null, null, "", "", ""));
            Assert.Contains(Log.Instance().Lines, l => l.EndsWith("Download failed: http://127.0.0.1:8091/download/999"));
        }

        [Fact]
        public void RssListsTheChannelsThenTheirItemsAndSendsAChosenItem()
        {
            StartHost("uTorrent", 8092);
            Do("click 6");
            // Waits until no row begins with an address, so every channel row shows its title.
            WaitFor(() => !Rows().Any(r => r.StartsWith("http")));
            Assert.Equal(new[] { "Latest torrents | The newest torrents of the site", "Linux torrents | The newest Linux images",
                "Movie pages | Pages of the newest movies", "All new torrents | The latest torrents and the TV episodes together" }, Rows());
            // Row 3 is the combined channel, which lists the items of both its feeds newest first.
            Do("select 3", "click 5");
            Assert.Equal(new[] { "Debian 12 DVD amd64", "Example Show S00E01 720p HDTV Special", "Kubuntu 24.04 Desktop amd64", "Example Show S01E05 720p HDTV x264",
                "Example Show S01E04 720p HDTV x264", "Ubuntu 22.04 Server amd64" }, Rows().Select(r => r.Substring(0, r.IndexOf(" | "))));
            // Row 2 is a transformed channel whose links point at downloads, so its first item can
            // be sent to the client.
            Do("back", "select 2", "click 5");
            Assert.Equal("Sintel 4K", Rows()[0].Substring(0, Rows()[0].IndexOf(" | ")));
            Assert.Contains("[notify] Download started: 7.torrent\n", Do("select 0", "click 5", "y"));
            Assert.Equal(2, Added("Sintel 4K"));
        }
    }
}
