using Tortafen.MyTorrents;
using Xunit;

namespace MyTorrents.Tests
{
    public class DetailsTests : PluginHost
    {
        private const string Bunny = "638AFABB8CFDF163971481B1F3810BC2D41998B1";

        [Fact]
        public void ActiveTorrentsListsTheActiveOnesAndDropsAStoppedOne()
        {
            StartHost("uTorrent", 8092);
            Do("click 2");
            Assert.Equal(new[] { "Ubuntu 24.04 Desktop amd64 (45.00%) | ", "Big Buck Bunny 1080p (84.70%) | ", "Example Show S01E04 720p HDTV x264 (100.00%) | ",
                "Sintel 4K (12.00%) | ", "Kubuntu 24.04 Desktop amd64 (30.00%) | " }, Rows());
            Assert.Contains("  1. Stop\n  2. Pause\n  3. Remove\n  4. Label\n", Do("menu", "1"));
            TorrentEngine.Instance().UpdateData();
            Assert.Equal("Big Buck Bunny 1080p (84.70%) | ", Rows()[0]);
            Assert.Equal(4, Rows().Length);
            Do("back");
            Assert.Equal(5678, MediaPortal.GUI.Library.GUIWindowManager.ActiveWindow);
        }

        [Fact]
        public void DetailsShowTheFilesAndTheTorrentsProperties()
        {
            StartHost("uTorrent", 8092);
            string shown = Do("click 2", "select 1", "click 5", "show");
            Assert.Equal(new[] { "Big Buck Bunny.mkv | 691.52 MB (100.00%)", "Big Buck Bunny.srt | 40.28 KB (100.00%)",
                "Extras/Making of.mp4 | 150.00 MB (13.33%)", "Soundtrack/Theme.mp3 | 8.00 MB (100.00%)" }, Rows());
            Assert.Contains("list 5: Big Buck Bunny 1080p, 849.55 MB, 84.70% done, ratio 0.04, ETA 00:01:35, down 1.00 MB/s, up 4.00 KB/s, peers 5, seeds 9 (210)\n", shown);
            Do("back");
            Assert.Equal(5680, MediaPortal.GUI.Library.GUIWindowManager.ActiveWindow);
        }

        /// <summary>
        /// The menu offers the priorities the file has not; Play File for a complete media file
        /// of a torrent with a save path; Stream File for a torrent with a stream id.
        /// </summary>
        [Fact]
        public void TheFileMenuOffersTheOtherPrioritiesPlayAndStream()
        {
            StartHost("uTorrent", 8092);
            Do("click 2", "select 1", "click 5");
            Assert.Contains("  1. Set High Priority\n  2. Set Low Priority\n  3. Do Not Download\n  4. Play File\n  5. Stream File\n", Do("menu", "1"));
            Assert.Contains("  1. Set Normal Priority\n  2. Set Low Priority\n  3. Do Not Download\n", Do("menu", "3"));
            Assert.Equal(0, TorrentEngine.Instance().TorrentSession.GetFiles(Bunny)[0].Priority);
            Assert.Contains("[player] play /downloads/Big Buck Bunny/Big Buck Bunny.mkv\n", Do("click 5", "4"));
            string stream = Do("select 2", "menu", "4");
            Assert.DoesNotContain("Play File", stream);
            Assert.Contains("[player] video stream http://admin:admin@127.0.0.1:8092/gui/proxy?sid=bbb1080&file=2 (Extras/Making of.mp4)\n", stream);
            Do("back", "select 3", "click 5");
            string sintel = Do("menu");
            Assert.DoesNotContain("Play File", sintel);
            Assert.DoesNotContain("Stream File", sintel);
        }

        [Fact]
        public void AzureusDetailsShowTheWholeTorrentAsOneFile()
        {
            StartHost("Azureus", 8093);
            Do("select 0", "click 8");
            Assert.Equal(new[] { "Ubuntu 24.04 Desktop amd64 | 5.69 GB (45.00%)" }, Rows());
        }
    }
}
