/*
 * Exercises the watch list against a host started with a uTorrent engine on port 8092. Each test
 * drives the UI through Do commands or calls DoSearch on a watch item, then waits until the
 * torrent engine reports the expected torrents. Grabbed reports each torrent as "name in save
 * path". Watch builds a SeriesItem with fixed 720p HDTV quality and a folder under /downloads.
 */
using System.IO;
using System.Linq;
using Tortafen.MyTorrents;
using Xunit;

namespace MyTorrents.Tests
{
    public class WatchListTests : PluginHost
    {
        /// <summary>
        /// Name and save path of the torrents the client has gained since the host started.
        /// </summary>
        private static string[] Grabbed()
        {
            TorrentEngine.Instance().UpdateData();
            // UpdateData refreshes the engine before reading; Skip(7) leaves out the first seven
            // torrents, so only later ones are compared.
            return TorrentEngine.Instance().TorrentsAll.Skip(7).Select(t => t.Name + " in " + t.uTorrent.TorrentSavePath).ToArray();
        }

        private static SeriesItem Watch(string show, string all, string type, bool specials, string tracker)
        {
            // FirstUnlocal takes the text before the first '|', e.g. "S01E03|S00E01" gives
            // "S01E03", while AllUnlocal keeps the whole string.
            return new SeriesItem
            {
                show = new Series { Name = show, OriginalName = show, FirstUnlocal = all.Split('|')[0], AllUnlocal = all },
                quality = "720p", source = "HDTV", tracker = tracker, type = type, folder = "/downloads/" + show, includespecials = specials
            };
        }

        [Fact]
        public void SelectingAWatchGrabsItsNewEpisodesAndRemovingItLasts()
        {
            StartHost("uTorrent", 8092);
            Do("click 5");
            Assert.Equal(new[] { "Example Show | 720p", "Other Show | 1080p", "Third Show | 720p" }, Rows());
            Do("select 0", "click 5");
            // Two grabs are expected: S01E05 and its REPACK release.
            WaitFor(() => Grabbed().Length == 2);
            Assert.Equal(new[] { "Example Show S01E05 720p HDTV x264 in /downloads/Example Show", "Example Show S01E05 720p HDTV x264 REPACK in /downloads/Example Show" }, Grabbed());
            Assert.Contains(Log.Instance().Lines, l => l.EndsWith("Match Example Show S01E05 720p HDTV x264 REPACK"));
            // Splitting on "</WatchItem>" and taking [0] isolates the first saved item, whose
            // LastCheck must no longer hold the default value.
            Assert.DoesNotContain("<LastCheck>0001-01-01T00:00:00</LastCheck>", File.ReadAllText(Path.Combine(ConfigFolder, "MyTorrents_Watchlist.xml")).Split(new[] { "</WatchItem>" }, 0)[0]);
            // After menu option 1 and a restart, the Example Show row is gone, so the removal was
            // saved.
            Do("menu", "1");
            RestartHost();
            Do("click 5");
            Assert.Equal(new[] { "Other Show | 1080p", "Third Show | 720p" }, Rows());
        }

        [Fact]
        public void MissingEpisodesLeaveOutTheSpecialsUnlessTheyAreIncluded()
        {
            StartHost("uTorrent", 8092);
            WatchItem watch = Watch("Example Show", "S01E03|S00E01", "Missing episodes", false, "LocalTracker");
            watch.DoSearch();
            // Specials excluded: only S01E03 of "S01E03|S00E01" is grabbed; with specials
            // included, Third Show adds both episodes, for three in all.
            WaitFor(() => Grabbed().Length == 1);
            watch = Watch("Third Show", "S01E01|S00E01", "Missing episodes", true, "LocalTracker");
            watch.DoSearch();
            WaitFor(() => Grabbed().Length == 3);
            Assert.Equal(new[] { "Example Show S01E03 720p HDTV x264 in /downloads/Example Show", "Third Show S01E01 720p HDTV x264 in /downloads/Third Show",
                "Third Show S00E01 720p HDTV Special in /downloads/Third Show" }, Grabbed());
        }

        [Fact]
        public void AWatchWhoseTrackerNamesNoEngineGrabsNothing()
        {
            StartHost("uTorrent", 8092);
            Watch("Example Show", "S01E05", "New episodes", false, "Nowhere").DoSearch();
            WaitFor(() => Log.Instance().Lines.Any(l => l.EndsWith("Next unlocal Episode [S01E05]")));
            // The extra wait gives a late search time to reach the log before asserting none
            // happened.
            System.Threading.Thread.Sleep(500);
            Assert.DoesNotContain(Log.Instance().Lines, l => l.Contains(" Search "));
            Assert.Empty(Grabbed());
        }
    }
}
