using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Tortafen.UTorrentEngine;
using Xunit;

namespace MyTorrents.Tests
{
    public class UTorrentClientTests : StandIns
    {
        private const string Ubuntu = "A6E763F166D454E436D22E37478FD81A339B73BC";
        private const string Bunny = "638AFABB8CFDF163971481B1F3810BC2D41998B1";
        private const string Debian = "FD52B988519A46323A94765C6F5E077540F69B41";
        private const string Sintel = "90FBA0C674301AB3E0DEB8E81FE67481FA491C03";

        /// <summary>
        /// Most tests call Connect before anything else; the wrong-password test builds clients of
        /// its own.
        /// </summary>
        private UTorrentClient _client = new UTorrentClient("127.0.0.1", 8092, "admin", "admin");

        /// <summary>
        /// Re-reads the lists before the lookup, so it returns null once the torrent has been
        /// removed.
        /// </summary>
        private UTorrent Updated(string hash)
        {
            _client.UpdateData();
            return _client.TorrentsAll.TorrentByHash(hash);
        }

        [Fact]
        public void ConnectsAndListsAllActiveAndLabelledTorrents()
        {
            Assert.True(_client.Connect());
            _client.UpdateData();
            // There are seven torrents in all, and only five of them are in TorrentsActive.
            Assert.Equal(7, _client.TorrentsAll.Count);
            Assert.Equal(new[] { "Ubuntu 24.04 Desktop amd64", "Big Buck Bunny 1080p", "Example Show S01E04 720p HDTV x264", "Sintel 4K", "Kubuntu 24.04 Desktop amd64" },
                _client.TorrentsActive.Select(t => t.Name));
            Assert.Equal("Linux 3, Movies 1, TV 2", string.Join(", ", _client.Labels.Select(l => l.Name + " " + l.Count)));
            // TorrentsByLabel on the first label, Linux, returns its three torrents in list order.
            Assert.Equal(new[] { Ubuntu, "CF38F370EFBC5DCFF71E4FF5094DAF11D59E8A2B", Debian }, _client.TorrentsByLabel(_client.Labels[0]).Select(t => t.Hash));
        }

        [Fact]
        public void AWrongPasswordOrNoServerDoesNotConnect()
        {
            Assert.False(new UTorrentClient("127.0.0.1", 8092, "admin", "wrong").Connect());
            Assert.False(new UTorrentClient("127.0.0.1", 8099, "admin", "admin").Connect());
        }

        [Fact]
        public void ARowBecomesATorrentWithProgressInPercent()
        {
            _client.Connect();
            UTorrent ubuntu = Updated(Ubuntu);
            // Progress is in percent: 45.0 rather than a fraction, and 84.7 keeps its decimal.
            // DownloadSpeed is in bytes per second, so 2097152 is 2 MiB/s.
            Assert.Equal(45.0, ubuntu.Progress);
            Assert.Equal(201, ubuntu.Status);
            Assert.Equal(120, ubuntu.Ratio);
            Assert.Equal(2097152, ubuntu.DownloadSpeed);
            Assert.Equal(1620, ubuntu.ETA);
            Assert.Equal("/downloads", ubuntu.TorrentSavePath);
            // StreamID and the save path stay null when the row gives none.
            Assert.Null(ubuntu.StreamID);
            UTorrent bunny = _client.TorrentsAll.TorrentByHash(Bunny);
            Assert.Equal("bbb1080", bunny.StreamID);
            Assert.Equal(84.7, bunny.Progress);
            Assert.Null(_client.TorrentsAll.TorrentByHash(Sintel).TorrentSavePath);
        }

        [Fact]
        public void ListsTheFilesOfATorrentAndSetsTheirPriority()
        {
            _client.Connect();
            List<UTorrentFile> files = _client.GetFiles(Bunny);
            // Each file gives its name, size, bytes downloaded and priority; the Extras file has
            // 20971520 of its 157286400 bytes.
            Assert.Equal("Big Buck Bunny.mkv 725106140 725106140 2|Big Buck Bunny.srt 41250 41250 2|Extras/Making of.mp4 157286400 20971520 1|Soundtrack/Theme.mp3 8388608 8388608 3",
                string.Join("|", files.Select(f => f.Filename + " " + f.Filesize + " " + f.Downloaded + " " + f.Priority)));
            // The second argument is the file's index. High priority raises index 2 from 1 to 3,
            // and do-not-download lowers index 0 from 2 to 0, giving 0, 2, 3, 3.
            files[2].SetHighPriority(Bunny, 2);
            files[0].SetDoNotDownload(Bunny, 0);
            Assert.Equal(new[] { 0, 2, 3, 3 }, _client.GetFiles(Bunny).Select(f => f.Priority));
        }

        [Fact]
        public void StopsStartsPausesResumesAndRemovesATorrent()
        {
            _client.Connect();
            UTorrentList ubuntu = new UTorrentList { Updated(Ubuntu) };
            // Stop clears bit 1, Start sets it again, Pause sets bit 32 and Resume clears it.
            _client.Stop(ubuntu);
            Assert.Equal(0, Updated(Ubuntu).Status & 1);
            _client.Start(ubuntu);
            Assert.Equal(1, Updated(Ubuntu).Status & 1);
            _client.Pause(ubuntu);
            Assert.Equal(32, Updated(Ubuntu).Status & 32);
            _client.Resume(ubuntu);
            Assert.Equal(0, Updated(Ubuntu).Status & 32);
            // Both removedata and remove drop the torrent from the list; these two go through raw
            // GetResponse strings.
            _client.GetResponse("action=removedata&hash=" + Ubuntu);
            _client.GetResponse("action=remove&hash=" + Debian);
            Assert.Null(Updated(Ubuntu));
            Assert.Null(_client.TorrentsAll.TorrentByHash(Debian));
        }

        [Fact]
        public void ChangesALabel()
        {
            _client.Connect();
            _client.ChangeLabel(Sintel, "Movies");
            Assert.Equal("Movies", Updated(Sintel).Label);
            // Sintel joins Movies, raising that label's count from 1 to 2.
            Assert.Equal(2, _client.Labels.Single(l => l.Name == "Movies").Count);
        }

        [Fact]
        public void AddsATorrentFileIntoAFolderAndATorrentByUrl()
        {
            _client.Connect();
            List<string> added = new List<string>();
            _client.UpdateData();
            // The handler is attached after a first UpdateData, so it reports only the torrents
            // added afterwards.
            _client.TorrentAdded += t => added.Add(t.Name);
            byte[] torrent = new WebClient().DownloadData("http://127.0.0.1:8091/download/10");
            // The fifth argument names the save folder.
            Assert.True(_client.StartDownload(torrent, "10.torrent", "", null, "/downloads/Example Show"));
            Assert.True(_client.StartDownload(new Uri("http://127.0.0.1:8091/download/7"), "", null));
            // Sending the same torrent file a second time returns false.
            Assert.False(_client.StartDownload(torrent, "10.torrent", "", null));
            _client.UpdateData();
            _client.UpdateData();
            Assert.Equal(new[] { "Example Show S01E03 720p HDTV x264", "Sintel 4K" }, added);
            // An S01E03 episode already sits in the client at 0%, so Last picks the one just
            // added.
            UTorrent episode = _client.TorrentsAll.Last(t => t.Name == "Example Show S01E03 720p HDTV x264");
            Assert.Equal("/downloads/Example Show", episode.TorrentSavePath);
            // 367001600 bytes is 350 MiB.
            Assert.Equal(367001600, episode.Size);
        }

        [Fact]
        public void OnlyTheWebUIsJsonReplyIsValid()
        {
            // Only a JSON object without an "error" key counts as valid; an error object, plain
            // text and a JSON array do not.
            Assert.True(_client.ValidateUTorrentResponse("{\"build\":30235}"));
            Assert.False(_client.ValidateUTorrentResponse("{\"build\":30235,\"error\":\"invalid request\"}"));
            Assert.False(_client.ValidateUTorrentResponse("invalid request"));
            Assert.False(_client.ValidateUTorrentResponse("[1,2]"));
        }
    }
}
