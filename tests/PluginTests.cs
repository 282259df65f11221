using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tortafen.MyTorrents;
using Tortafen.UTorrentEngine;
using Xunit;

namespace MyTorrents.Tests
{
    public class PluginTests : PluginHost
    {
        /// <summary>
        /// Hash of the torrent in the first home row, passed to Status to read that torrent's
        /// status.
        /// </summary>
        private const string Ubuntu = "A6E763F166D454E436D22E37478FD81A339B73BC";
        private const string Kubuntu = "CF38F370EFBC5DCFF71E4FF5094DAF11D59E8A2B";

        [Fact]
        public void SetupSavesTheEditedSettingsThatPluginNameReads()
        {
            // The dialog is filled and accepted from an Application.Idle handler, which runs while
            // Do("setup") has the dialog open.
            StartHost("uTorrent", 8092);
            EventHandler fill = null;
            fill = delegate
            {
                Form form = Application.OpenForms.OfType<SettingsForm>().FirstOrDefault();
                if (form == null) return;
                // Unhooking first keeps later idle ticks from filling and clicking the dialog
                // again.
                Application.Idle -= fill;
                form.Controls.Find("Torrent.PluginName", true)[0].Text = "Torrents";
                ((ComboBox)form.Controls.Find("uTorrent.Backend", true)[0]).SelectedItem = "Azureus";
                ((Button)form.AcceptButton).PerformClick();
            };
            Application.Idle += fill;
            try
            {
                Do("setup");
                string text, image, focus, picture;
                Plugin.GetHome(out text, out image, out focus, out picture);
                Assert.Equal("Torrents", Plugin.PluginName());
                Assert.Equal("Torrents", text);
                // The settings file must hold the edited backend and the server address it kept,
                // and nothing from the search configuration.
                string saved = File.ReadAllText(Path.Combine(ConfigFolder, "MyTorrents_Settings.xml"));
                Assert.Contains("<setting key=\"uTorrent.Backend\">Azureus</setting>", saved);
                Assert.Contains("<setting key=\"uTorrent.Server.IP\">127.0.0.1</setting>", saved);
                Assert.DoesNotContain("TorrentSearch.Config", saved);
                Assert.Null(Configuration.Instance().Settings["No.Such.Setting"]);
            }
            finally
            {
                // Configuration is a singleton shared by every test, so the plug-in name is put
                // back even when an assertion fails.
                Configuration.Instance().Settings["Torrent.PluginName"] = "My Torrents";
            }
        }

        /// <summary>
        /// Speeds add up the started torrents; downloads are the active ones not seeding, ready
        /// the ones not active; the average is over the torrents under 100%.
        /// </summary>
        [Fact]
        public void TheHomeWindowListsTheActiveTorrentsAndTheirTotals()
        {
            StartHost("uTorrent", 8092);
            string shown = Do("show");
            Assert.Equal(new[] { "Ubuntu 24.04 Desktop amd64 (45.00%) | ", "Big Buck Bunny 1080p (84.70%) | ", "Example Show S01E04 720p HDTV x264 (100.00%) | ",
                "Sintel 4K (12.00%) | ", "Kubuntu 24.04 Desktop amd64 (30.00%) | " }, Rows());
            Assert.Contains("label 101: Download 3.50 MB/s\n", shown);
            Assert.Contains("label 102: Upload 71.00 KB/s\n", shown);
            // Five rows are active and one of them, at 100%, seeds, so 4 are downloading; the
            // client lists seven torrents in all, so the 2 inactive ones are ready.
            Assert.Contains("label 103: Downloading 4\n", shown);
            Assert.Contains("label 104: Seeding 1, ready 2\n", shown);
            // The count includes torrents outside the home list: (45 + 84.7 + 12 + 30 + 0) / 5 =
            // 34.34, where the 0 is the S01E03 episode that the TV label lists.
            Assert.Contains("label 105: Unfinished 5, average progress 34.34%\n", shown);
            // The global icon mapping is read back from Configuration after the window has been
            // shown.
            Assert.Equal("icon_tv.png", ((IconMapping)Configuration.Instance().Settings["MyTorrents.GlobalIconMapping"])["TV"]);
        }

        [Fact]
        public void TheHomeContextMenuStopsStartsPausesResumesAndRemoves()
        {
            StartHost("uTorrent", 8092);
            // Menu entry 1 on the first row stops a started torrent, and afterwards the same entry
            // reads Start. Bit 1 of the status marks a started torrent and bit 32 a paused one.
            Assert.Contains("  1. Stop\n  2. Pause\n  3. Remove\n", Do("menu", "1"));
            Assert.Equal(0, Status(Ubuntu) & 1);
            Assert.Contains("  1. Start\n", Do("menu", "1"));
            Assert.Equal(1, Status(Ubuntu) & 1);
            Do("menu", "2");
            Assert.Equal(32, Status(Ubuntu) & 32);
            Assert.Contains("  2. Resume\n", Do("menu", "2"));
            Assert.Equal(0, Status(Ubuntu) & 32);
            // Answering "n" removes the torrent but keeps its files; Status is then expected to
            // give -1.
            Assert.Contains("[yes/no] Remove also files?", Do("menu", "3", "n"));
            Assert.Equal(-1, Status(Ubuntu));
            // Row 4 is the fifth row, the Kubuntu hash, and answering "y" removes its files as
            // well.
            Do("select 4", "menu", "3", "y");
            Assert.Equal(-1, Status(Kubuntu));
        }

        [Fact]
        public void AllTorrentsListsTheLabelsThenALabelsTorrentsAndLabelsOne()
        {
            StartHost("uTorrent", 8092);
            // Button 3 opens the label list, where each row carries its torrent count.
            Do("click 3");
            Assert.Equal(new[] { "Linux (3) | ", "Movies (1) | ", "TV (2) | " }, Rows());
            // Row 2 is TV, and click 5 opens the selected label's torrents.
            Do("select 2", "click 5");
            Assert.Equal(new[] { "Example Show S01E04 720p HDTV x264 (100.00%) | ", "Example Show S01E03 720p HDTV x264 (0.00%) | " }, Rows());
            Do("back");
            Assert.Equal("Linux (3) | ", Rows()[0]);
            // Opens Linux and picks its first torrent, then takes menu entry 4 (Label) and that
            // menu's entry 4 (New label), typing "Work" as the name. The label menu lists the
            // existing labels before New label.
            string menu = Do("select 0", "click 5", "select 0", "menu", "4", "4", "Work");
            Assert.Contains("  1. Stop\n  2. Pause\n  3. Remove\n  4. Label\n", menu);
            Assert.Contains("  1. Linux\n  2. Movies\n  3. TV\n  4. New label\n", menu);
            // The result is not checked; the call comes before the label is read from
            // TorrentEngine.
            Status(Ubuntu);
            Assert.Equal("Work", TorrentEngine.Instance().TorrentByHash(Ubuntu).uTorrent.Label);
            Do("back", "back");
            // Two steps back from the label list end on window 5678, the window that the search
            // tests open with a term.
            Assert.Equal(5678, MediaPortal.GUI.Library.GUIWindowManager.ActiveWindow);
        }

        [Fact]
        public void TheLogWindowShowsTheLogAndItsMenuClearsIt()
        {
            StartHost("uTorrent", 8092);
            // Opening window 2 and coming back writes an activation line to the log before button
            // 7 opens the log window.
            Do("click 2", "back", "click 7");
            string[] lines = Rows();
            Assert.Contains(lines, l => l.EndsWith(" Configuration loaded | "));
            Assert.Contains(lines, l => l.EndsWith(" Window 5684 activated | "));
            Assert.Contains("list 5: Lines: " + lines.Length + "\n", Do("show"));
            // An engine update adds no log lines, so the count shown stays the same.
            TorrentEngine.Instance().UpdateData();
            Assert.Contains("list 5: Lines: " + lines.Length + "\n", Do("show"));
            // Menu entry 1 clears the log.
            Do("menu", "1");
            Assert.Empty(Rows());
        }

        [Fact]
        public void TheAzureusBackendShowsItsTorrentsAndLabels()
        {
            StartHost("Azureus", 8093);
            Assert.Equal(new[] { "Ubuntu 24.04 Desktop amd64 (45.00%) | ", "Debian 12 netinst amd64 (100.00%) | ", "Example Show S01E04 720p HDTV x264 (60.00%) | " }, Rows());
            Do("click 3");
            Assert.Equal(new[] { "Linux (3) | ", "Movies (1) | ", "TV (1) | ", "No label (1) | " }, Rows());
        }

        [Fact]
        public void WithNoClientTheButtonsLockAndTheLabelsHide()
        {
            // StandIns starts servers only on ports 8091 to 8093, so nothing answers on port 8099.
            Assert.Contains("[notify] Unable to connect: Connection error. Torrent functionality disabled.", StartHost("uTorrent", 8099));
            string shown = Do("show", "click 3");
            // Without a connection the All torrents button is disabled, the speed labels are
            // hidden and the list shows a single placeholder row.
            Assert.Contains("button 3: All torrents (disabled)\n", shown);
            Assert.Matches("label 101: Download .*\\(hidden\\)\n", shown);
            Assert.Contains("control 3 is disabled", shown);
            Assert.Equal(new[] { "No torrents. | " }, Rows());
            Assert.False(TorrentEngine.Instance().IsConnected);
        }

        [Fact]
        public void StartedAndPausedReadTheStatusBits()
        {
            // Started reads bit 1 and Paused reads bit 32. 201 = 128 + 64 + 8 + 1 is started and
            // not paused, 233 = 201 + 32 is paused, and 136 = 128 + 8 lacks bit 1.
            Func<int, Torrent> torrent = status => new Torrent(new UTorrent(null) { Status = status });
            Assert.True(torrent(201).Started());
            Assert.False(torrent(201).Paused());
            Assert.True(torrent(233).Paused());
            Assert.False(torrent(136).Started());
        }

        [Fact]
        public void RemoveSendsRemoveOrRemovedata()
        {
            RecordingClient client = new RecordingClient();
            Torrent torrent = new Torrent(new UTorrent(client) { Hash = "H" });
            torrent.Remove(false);
            torrent.Remove(true);
            // Each request carries the torrent's hash and goes through the one-argument
            // GetResponse.
            Assert.Equal(new[] { "action=remove&hash=H", "action=removedata&hash=H" }, client.Requests);
        }

        /// <summary>
        /// A client that only records the requests sent to it.
        /// </summary>
        private class RecordingClient : IUTorrentClient
        {
            /// <summary>
            /// Only the one-argument GetResponse fills this list. Every other member returns null,
            /// false or an empty string, or does nothing, and the events are never raised.
            /// </summary>
            public List<string> Requests = new List<string>();
            public UTorrentList TorrentsAll { get { return null; } }
            public UTorrentList TorrentsActive { get { return null; } }
            public UTorrentLabelList Labels { get { return null; } }
            public event TorrentAdded TorrentAdded;
            public event TorrentRemoved TorrentRemoved;
            public bool Connect() { return true; }
            public bool ValidateUTorrentResponse(string response) { return true; }
            public void Disconnect() { }
            public void UpdateData() { }
            public string GetResponse(string request) { Requests.Add(request); return ""; }
            public string GetResponse(string request, byte[] postData, string boundary) { return ""; }
            public bool StartDownload(byte[] content, string filename, string label, string hash) { return false; }
            public bool StartDownload(Uri uri, string label, string hash) { return false; }
            public UTorrentList TorrentsByLabel(UTorrentLabel label) { return null; }
            public void ChangeLabel(string torrentHash, string labelName) { }
            public List<UTorrentFile> GetFiles(string torrentHash) { return null; }
            public void Start(UTorrentList torrents) { }
            public void Stop(UTorrentList torrents) { }
            public void Pause(UTorrentList torrents) { }
            public void Resume(UTorrentList torrents) { }
        }
    }
}
