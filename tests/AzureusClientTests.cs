using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using AzureusEngine.AzCommunication;
using Tortafen.AzureusEngine;
using Tortafen.UTorrentEngine;
using Xunit;

namespace MyTorrents.Tests
{
    public class AzureusClientTests : StandIns
    {
        private const string Ubuntu = "A6E763F166D454E436D22E37478FD81A339B73BC";
        private const string Debian = "FD52B988519A46323A94765C6F5E077540F69B41";

        private AzureusClient _client = new AzureusClient("127.0.0.1", 8093, "", "");

        private UTorrent Updated(string hash)
        {
            _client.UpdateData();
            return _client.TorrentsAll.TorrentByHash(hash);
        }

        private string Statuses()
        {
            _client.UpdateData();
            return string.Join(",", _client.TorrentsAll.Select(t => t.Status));
        }

        [Fact]
        public void ConnectsAndListsAllActiveAndLabelledTorrents()
        {
            Assert.True(_client.Connect());
            _client.UpdateData();
            Assert.Equal(6, _client.TorrentsAll.Count);
            Assert.Equal(new[] { "Ubuntu 24.04 Desktop amd64", "Debian 12 netinst amd64", "Example Show S01E04 720p HDTV x264" }, _client.TorrentsActive.Select(t => t.Name));
            Assert.Equal("Linux 3, Movies 1, TV 1,  1", string.Join(", ", _client.Labels.Select(l => l.Name + " " + l.Count)));
            Assert.Equal(new[] { "Big Buck Bunny 1080p" }, _client.TorrentsByLabel(_client.Labels[1]).Select(t => t.Name));
        }

        /// <summary>
        /// Downloading and seeding are active (1); stopped is 32, queued 64, error 16.
        /// </summary>
        [Fact]
        public void EachStateMapsToItsStatusAndTheEtaTextToSeconds()
        {
            _client.Connect();
            Assert.Equal("1,1,32,1,64,16", Statuses());
            UTorrent ubuntu = _client.TorrentsAll.TorrentByHash(Ubuntu);
            Assert.Equal(93784, ubuntu.ETA);
            Assert.Equal(12000, _client.TorrentsAll[3].ETA);
            Assert.Equal(0, _client.TorrentsAll[1].ETA);
            Assert.Equal(45.0, ubuntu.Progress);
            Assert.Equal(120, ubuntu.Ratio);
            Assert.Equal(40, ubuntu.PeersConnected);
            Az_Protocol protocol = new Az_Protocol("127.0.0.1", "8093");
            protocol.InitConnection();
            protocol.DownloadManager.Update();
            Assert.Equal(0.12, protocol.DownloadManager.Downloads.First().Stats.Share_Ratio, 6);
        }

        [Fact]
        public void ListsTheWholeTorrentAsItsOneFile()
        {
            _client.Connect();
            _client.UpdateData();
            UTorrentFile file = Assert.Single(_client.GetFiles(Ubuntu));
            Assert.Equal("Ubuntu 24.04 Desktop amd64", file.Filename);
            Assert.Equal(5831L * 1024 * 1024, file.Filesize);
            Assert.Equal(2, file.Priority);
            file.SetHighPriority(Ubuntu, 0);
            Assert.Null(_client.GetFiles("unknown"));
        }

        [Fact]
        public void StopsStartsPausesAndResumesAList()
        {
            _client.Connect();
            UTorrentList list = new UTorrentList { Updated(Ubuntu), _client.TorrentsAll[4] };
            _client.Stop(list);
            Assert.Equal("32,1,32,1,32,16", Statuses());
            _client.Start(list);
            Assert.Equal("1,1,32,1,1,16", Statuses());
            _client.Pause(list);
            Assert.Equal("32,1,32,1,32,16", Statuses());
            _client.Resume(list);
            Assert.Equal("1,1,32,1,1,16", Statuses());
            _client.GetResponse("action=pause&hash=" + Ubuntu);
            Assert.Equal(32, Updated(Ubuntu).Status);
            _client.GetResponse("action=unpause&hash=" + Ubuntu);
            Assert.Equal(1, Updated(Ubuntu).Status);
        }

        [Fact]
        public void RemovesWithAndWithoutDataAndRaisesTorrentRemoved()
        {
            _client.Connect();
            List<string> removed = new List<string>();
            _client.TorrentRemoved += t => removed.Add(t.Hash);
            _client.UpdateData();
            _client.GetResponse("action=remove&hash=" + Ubuntu);
            _client.GetResponse("action=removedata&hash=" + Debian);
            _client.UpdateData();
            Assert.Equal(4, _client.TorrentsAll.Count);
            Assert.Null(_client.TorrentsAll.TorrentByHash(Ubuntu));
            Assert.Null(_client.TorrentsAll.TorrentByHash(Debian));
            Assert.Equal(new[] { Ubuntu, Debian }, removed);
            Assert.Null(_client.GetFiles(Ubuntu));
        }

        [Fact]
        public void ChangesALabel()
        {
            _client.Connect();
            _client.UpdateData();
            _client.ChangeLabel(Ubuntu, "Work");
            Assert.Equal("Work", Updated(Ubuntu).Label);
        }

        [Fact]
        public void AddsATorrentFromItsBytesAndFromAUrl()
        {
            _client.Connect();
            _client.UpdateData();
            Assert.True(_client.StartDownload(new WebClient().DownloadData("http://127.0.0.1:8091/download/10"), "10.torrent", "TV", null));
            Assert.True(_client.StartDownload(new Uri("http://127.0.0.1:8091/download/6"), "Movies", null));
            _client.UpdateData();
            Assert.Equal("Example Show S01E03 720p HDTV x264 TV 1|Big Buck Bunny 1080p Movies 1",
                string.Join("|", _client.TorrentsAll.Skip(6).Select(t => t.Name + " " + t.Label + " " + t.Status)));
        }

        [Fact]
        public void KeepsTheLettersOfANameBeyondAscii()
        {
            _client.Connect();
            string name = "Amélie 2001 1080p";
            byte[] torrent = Encoding.UTF8.GetBytes("d4:infod6:lengthi1048576e4:name" + Encoding.UTF8.GetByteCount(name) + ":" + name + "ee");
            Assert.True(_client.StartDownload(torrent, "amelie.torrent", "", null));
            _client.UpdateData();
            Assert.Equal(name, _client.TorrentsAll.Last().Name);
        }

        [Fact]
        public void TorrentAddedIsRaisedOncePerNewHash()
        {
            _client.Connect();
            List<string> added = new List<string>();
            _client.TorrentAdded += t => added.Add(t.Hash);
            _client.UpdateData();
            _client.UpdateData();
            Assert.Equal(6, added.Distinct().Count());
            Assert.Equal(6, added.Count);
            _client.StartDownload(new Uri("http://127.0.0.1:8091/download/10"), "TV", null);
            _client.UpdateData();
            Assert.Equal(7, added.Count);
        }
    }
}
