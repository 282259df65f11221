using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Tortafen.RSSReader;
using Xunit;

namespace MyTorrents.Tests
{
    public class RSSReaderTests : StandIns
    {
        private const string Feeds = "http://127.0.0.1:8091/feeds/";

        /// <summary>
        /// Writes one line per item: title, link, and publish date in UTC to the minute, so the
        /// result does not depend on the machine's time zone.
        /// </summary>
        private static string Items(IRSSChannel channel)
        {
            return string.Join("\n", channel.Items.Select(i => i.Title + " " + i.Link + " " + i.PublishDate.ToUniversalTime().ToString("yyyy-MM-dd HH:mm")));
        }

        [Fact]
        public void AnRssChannelReadsItsTitleDescriptionAndItems()
        {
            RSSChannel channel = new RSSChannel(Feeds + "latest.rss");
            channel.ExpireTime = new TimeSpan(0, 10, 0);
            // A channel that has never been updated counts as expired; after a successful update
            // it stays fresh for the ten minutes set here.
            Assert.True(channel.Expired());
            channel.Update();
            Assert.False(channel.Expired());
            Assert.Equal("Latest torrents", channel.Title);
            Assert.Equal("The newest torrents of the site", channel.Description);
            // Items keep the feed's own order, which is newest first here.
            Assert.Equal("Debian 12 DVD amd64 http://127.0.0.1:8091/download/5 2026-12-01 09:00\n"
                + "Kubuntu 24.04 Desktop amd64 http://127.0.0.1:8091/download/3 2026-11-20 19:15\n"
                + "Ubuntu 22.04 Server amd64 http://127.0.0.1:8091/download/2 2026-11-02 10:30", Items(channel));
        }

        [Fact]
        public void AnAtomChannelReadsItsEntries()
        {
            RSSChannel channel = new RSSChannel(Feeds + "latest.atom");
            channel.Update();
            Assert.Equal("Linux torrents", channel.Title);
            Assert.Equal("The newest Linux images", channel.Description);
            // For Atom the channel takes the feed's link as its Link.
            Assert.Equal("http://127.0.0.1:8091/", channel.Link);
            Assert.Equal("Ubuntu 24.04 Desktop amd64 http://127.0.0.1:8091/download/1 2026-10-20 08:00\n"
                + "Debian 12 netinst amd64 http://127.0.0.1:8091/download/4 2026-09-01 12:00", Items(channel));
        }

        /// <summary>
        /// The transform of the shipped MyTorrents.xml turns the feed's page links into download
        /// addresses.
        /// </summary>
        [Fact]
        public void ATransformedChannelLinksToTheSitesDownloads()
        {
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(Folder, "MyTorrents.xml"));
            // The regex and base address come from the shipped config, so the test checks the
            // config's transform as well as the channel's use of it.
            XmlNode transform = config.SelectSingleNode("config/rss/feed/transform");
            RSSChannel channel = new RSSChannel(Feeds + "details.rss", new Regex(transform.SelectSingleNode("origin").InnerText, RegexOptions.IgnoreCase), transform.SelectSingleNode("basedownload").InnerText);
            channel.Update();
            // Each item's page link is matched by the origin regex and replaced by a link under
            // basedownload.
            Assert.Equal(new[] { "http://127.0.0.1:8091/download/7", "http://127.0.0.1:8091/download/6" }, channel.Items.Select(i => i.Link));
        }

        [Fact]
        public void ACombinedChannelListsTheItemsOfAllItsChannelsNewestFirst()
        {
            RSSCombined combined = new RSSCombined("All", "Both feeds");
            combined.Channels.Add(new RSSChannel(Feeds + "latest.rss"));
            combined.Channels.Add(new RSSChannel(Feeds + "tv.rss"));
            combined.Update();
            Assert.Equal("All", combined.Title);
            // The last path segment of each link is its id. latest.rss gives 5, 3, 2 and tv.rss
            // gives 16, 13, 11, and ordering by date interleaves them.
            Assert.Equal(new[] { "5", "16", "3", "13", "11", "2" }, combined.Items.Select(i => i.Link.Substring(i.Link.LastIndexOf('/') + 1)));
        }

        [Fact]
        public void AnUnreachableFeedLeavesConnectionFailedAndTheError()
        {
            RSSChannel channel = new RSSChannel("http://127.0.0.1:8099/feeds/latest.rss");
            channel.Update();
            // On a failed fetch the channel shows "Connection failed." as its title and the error
            // text as its description, and it stays expired so a later update tries again.
            Assert.Equal("Connection failed.", channel.Title);
            Assert.False(string.IsNullOrEmpty(channel.Description));
            Assert.True(channel.Expired());
        }

        [Fact]
        public void AReplyThatIsNoFeedLeavesTheChannelExpired()
        {
            RSSChannel channel = new RSSChannel("http://127.0.0.1:8091/download/1");
            channel.ExpireTime = new TimeSpan(0, 10, 0);
            channel.Update();
            // A reply that is not a feed does not reset the expiry, even with a ten-minute expire
            // time.
            Assert.True(channel.Expired());
        }

        /// <summary>
        /// UpdateChannels, and RSSUpdater.Start at once, update the expired channels only.
        /// </summary>
        [Fact]
        public void UpdatesRaiseRSSChannelUpdatedForEachExpiredChannel()
        {
            RSSChannelManager manager = RSSChannelManager.Instance();
            // The manager is a singleton, so its channels are cleared before the test and again at
            // the end.
            manager.Channels.Clear();
            RSSChannel tv = new RSSChannel(Feeds + "tv.rss");
            tv.ExpireTime = new TimeSpan(0, 10, 0);
            manager.Channels.Add(tv);
            List<string> updated = new List<string>();
            AutoResetEvent done = new AutoResetEvent(false);
            // Updates can arrive on another thread, which is why the handler locks the list and
            // sets the event the test waits on.
            RSSChannelUpdated handler = c => { lock (updated) updated.Add(c.Title); done.Set(); };
            manager.RSSChannelUpdated += handler;
            RSSUpdater updater = new RSSUpdater();
            try
            {
                manager.UpdateChannels(false);
                Assert.True(done.WaitOne(10000));
                // The TV channel was just updated and has ten minutes left, so only this new,
                // never-updated channel is expired when the updater starts.
                manager.Channels.Add(new RSSChannel(Feeds + "latest.atom"));
                updater.Start(60000);
                Assert.True(done.WaitOne(10000));
                // Gives any further update time to arrive before the list is checked for exactly
                // two titles.
                Thread.Sleep(200);
                Assert.Equal(new[] { "TV torrents", "Linux torrents" }, updated);
                Assert.Equal(3, tv.Items.Count);
            }
            finally
            {
                // Stopping the updater and removing the handler keep the singleton from raising
                // events into later tests.
                updater.Stop();
                manager.RSSChannelUpdated -= handler;
                manager.Channels.Clear();
            }
        }
    }
}
