/*
 * Tests the torrent search engines defined in MyTorrents.xml, partly through the command-line tool
 * run under mono and partly through TorrentSearchEngine directly. Each command-line argument names
 * a command and its fields, joined by colons; these tests check the engine list, sorted searches,
 * raw replies and a login. The direct calls check each sort type, the site's own order, a login
 * cookie carried into the matches, and an empty reply.
 */
using System;
using System.IO;
using System.Linq;
using Tortafen.TorrentSearch;
using Xunit;

namespace MyTorrents.Tests
{
    public class TorrentSearchTests : StandIns
    {
        private static string Cli(string command)
        {
            return Run("MyTorrentsCLI.exe", command);
        }

        [Fact]
        public void ListPrintsEachEngineWithItsAuthenticationAndSorts()
        {
            string output = Cli("List");
            // Each engine's name is followed by its authentication flag and one tab-indented line
            // per sort.
            Assert.Contains("Name: LocalTracker\nAuthentication: False\n\tSort: Seeds\n\tSort: Leechers\n\tSort: Size\n\tSort: Date\n", output);
            Assert.Contains("Name: PrivateTracker\nAuthentication: True\n\tSort: Seeds\n\tSort: Date\n", output);
        }

        [Fact]
        public void SearchPrintsTitleAndSizeInTheSortsOrder()
        {
            // Runs two searches in one call; the uppercase term still finds the mixed-case titles.
            string output = Cli("Search:LocalTracker:UBUNTU:Size Search:PrivateTracker:private:Date");
            // Sizes print in MB, largest first under Size and newest first under Date. 5831.39 MB
            // / 1024 is the 5.69 GB that the plug-in's search window shows.
            Assert.Equal(new[]
            {
                "Found: Ubuntu 24.04 Desktop amd64 (Size:5831.39 MB))",
                "Found: Kubuntu 24.04 Desktop amd64 (Size:4042.41 MB))",
                "Found: Ubuntu 22.04 Server amd64 (Size:2037.93 MB))",
                "Found: Private Ubuntu 24.04 Remix (Size:5120.00 MB))",
                "Found: Private Debian 12 Live (Size:3072.00 MB))"
            }, output.Split('\n').Where(line => line.StartsWith("Found:")));
        }

        [Fact]
        public void RawSearchPrintsTheSitesReply()
        {
            Assert.Contains("<title>Sintel 4K</title>", Cli("RawSearch:LocalTracker:sintel:Seeds"));
        }

        [Fact]
        public void LoginPrintsTheStatusAndTheSessionCookie()
        {
            string output = Cli("Login:PrivateTracker");
            Assert.Contains("Response: OK - OK", output);
            // The session cookie is 32 lowercase hex characters.
            Assert.Matches("Header Name:Set-Cookie, Value :session=[0-9a-f]{32}", output);
        }

        /// <summary>
        /// The site is asked for no order (iname ""), so the order comes from the itype alone.
        /// </summary>
        [Theory]
        [InlineData("Seeds", "1,4,2,3,5")]
        [InlineData("Leech", "3,2,1,5,4")]
        [InlineData("Size", "1,3,5,2,4")]
        [InlineData("Date", "5,3,2,1,4")]
        public void EachItypeOrdersTheMatchesLargestFirst(string itype, string ids)
        {
            // Each itype gets its own file in the test folder, holding one engine E whose URL
            // takes the term as {0} and the sort as {1}.
            string config = Path.Combine(Folder, "sort-" + itype + ".xml");
            File.WriteAllText(config, "<config><search><engine name='E'><param key='Search.Url'>http://127.0.0.1:8091/search?q={0}&amp;sort={1}</param>"
                + "<sort name='S' iname='' itype='" + itype + "'/></engine></search></config>");
            TorrentMatchList matches = new TorrentSearchEngine(config).Create("E").Search("amd64", "S", null);
            Assert.Equal(ids, string.Join(",", matches.Select(m => m.Id)));
        }

        [Fact]
        public void AnOrderThatNamesNoSortKeepsTheSitesOrder()
        {
            ITorrentSearch engine = new TorrentSearchEngine(Path.Combine(Folder, "MyTorrents.xml")).Create("LocalTracker");
            // "Default" is not one of LocalTracker's sorts, so the matches keep the site's order,
            // ids 10 to 15.
            Assert.Equal("10,11,12,13,14,15", string.Join(",", engine.Search("example show s01", "Default", null).Select(m => m.Id)));
        }

        [Fact]
        public void ALoggedInSearchCarriesTheSessionCookieIntoEachMatch()
        {
            ITorrentSearch engine = new TorrentSearchEngine(Path.Combine(Folder, "MyTorrents.xml")).Create("PrivateTracker");
            // The third argument becomes the Id of the match list.
            TorrentMatchList matches = engine.Search("debian", "Seeds", "search 1");
            Assert.Equal("Private Debian 12 Live", Assert.Single(matches).Title);
            // The match keeps the cookie from the login that Search performed.
            Assert.StartsWith("session=", matches[0].cookie);
            Assert.Equal("search 1", matches.Id);
        }

        [Fact]
        public void AReplyWithNoItemsGivesAnEmptyList()
        {
            ITorrentSearch engine = new TorrentSearchEngine(Path.Combine(Folder, "MyTorrents.xml")).Create("LocalTracker");
            Assert.Empty(engine.Search("no such torrent", "Seeds", null));
        }
    }
}
