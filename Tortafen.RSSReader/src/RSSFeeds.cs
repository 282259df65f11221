using System;
using System.Collections.Generic;

namespace Tortafen.RSSReader
{
    /// <summary>
    /// Data for one torrent feed, exposed through IChannel so it can be listed next to ordinary
    /// channels.
    /// </summary>
    public class RSSUTorrentFeeds : IChannel
    {
        private string type;
        #region IChannel Members
        /// <summary>
        /// The setter ignores its argument and always stores "UTorrentFeed", so Type stays null
        /// until some value is assigned.
        /// </summary>
        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = "UTorrentFeed";
            }
        }
        /// <summary>
        /// Ident identifies the feed; RSSNextUpdate.FeedId and RSSUTorentFilters.Feed hold an int
        /// of the same kind.
        /// </summary>
        private int _ident;
        public int Ident { get { return _ident; } set { _ident = value; } }

        private bool _enabled;
        public bool Enabled { get { return _enabled; } set { _enabled = value; } }

        private bool _use_feedtitle;
        public bool UseFeedTitle { get { return _use_feedtitle; } set { _use_feedtitle = value; } }

        private bool _userselected;
        public bool UserSelected { get { return _userselected; } set { _userselected = value; } }

        private bool _programmed;
        public bool Programmed { get { return _programmed; } set { _programmed = value; } }

        /// <summary>
        /// Kept as a plain int; no values are defined or checked here.
        /// </summary>
        private int _downloadstate;
        public int DownloadState { get { return _downloadstate; } set { _downloadstate = value; } }

        private string _url;
        public string Url { get { return _url; } set { _url = value; } }

        /// <summary>
        /// Stored as an int rather than a DateTime, so callers must agree on the unit and epoch.
        /// </summary>
        private int _timestamp;
        public int Timestamp { get { return _timestamp; } set { _timestamp = value; } }
        #endregion

        /// <summary>
        /// Nothing here creates the list, so it is null until a caller assigns one.
        /// </summary>
        private List<RSSNextUpdate> _nextupd;
        public List<RSSNextUpdate> nextUpd { get { return _nextupd; } set { _nextupd = value; } }
    }

    /// <summary>
    /// One expected or found item for a torrent feed, with episode and quality data used to match
    /// it.
    /// </summary>
    public class RSSNextUpdate
    {
        /// <summary>
        /// All fields start at their defaults: null strings, zero numbers and false flags. A zero
        /// season or episode cannot be told apart from an unset one.
        /// </summary>
        private string name;
        private string name_full;
        private string url;
        private int quality;
        private int codec;
        private int timestamp;
        private int season;
        private int episode;
        private int episode_to;
        private int feedid;
        private bool repack;
        private bool inhistory;
        /// <summary>
        /// Name of file which can be found from torrent resolver.
        /// </summary>
        public string Name { get { return name; } set { name = value; } }

        /// <summary>
        /// Full title
        /// </summary>
        public string NameFull { get { return name_full; } set { name_full = value; } }

        /// <summary>
        /// full link to item or magnet link depending from RSS feed
        /// </summary>
        public string Url { get { return url; } set { url = value; } }

        /// <summary>
        /// Item quality if applicable
        /// value can be found from TORRENT_MATCH_...
        /// </summary>
        public int Quality { get { return quality; } set { quality = value; } }

        /// <summary>
        /// Item codec if applicable
        /// value can be found from TORRENT_MATCH_codec_...
        /// </summary>
        public int Codec { get { return codec; } set { codec = value; } }

        /// <summary>
        /// Next item update timestamp.
        /// </summary>
        public int Timestamp { get { return timestamp; } set { timestamp = value; } }

        /// <summary>
        /// Season number of item
        /// </summary>
        public int Season { get { return season; } set { season = value; } }

        /// <summary>
        /// Episode number or first episode if range of episodes
        /// </summary>
        public int Episode { get { return episode; } set { episode = value; } }

        /// <summary>
        /// Last episodes of episode range
        /// </summary>
        public int EpisodeTo { get { return episode_to; } set { episode_to = value; } }

        /// <summary>
        /// id of feed from item is from
        /// </summary>
        public int FeedId { get { return feedid; } set { feedid = value; } }

        /// <summary>
        /// Is this a repacked? Uses the quality setting to find item.
        /// </summary>
        public bool Repack { get { return repack; } set { repack = value; } }

        /// <summary>
        /// Is item already downloaded (in history)
        /// </summary>
        public bool InHistory { get { return inhistory; } set { inhistory = value; } }
    }

    /// <summary>
    /// Settings for one filter over torrent feeds. Every member is a plain stored value with no
    /// validation, so ranges and meanings are kept by the code that fills them.
    /// </summary>
    public class RSSUTorentFilters
    {
        private int ident;
        private int flags;
        private string name;
        private string filter;
        private string not_filter;
        private string directory;
        private int feed;
        private int quality;
        private string label;
        private int postpone_mode;
        private int last_match;
        private int smart_ep_filter;
        private int repack_ep_filter;
        /// <summary>
        /// The string and the bool below are stored separately and are not kept in step here.
        /// </summary>
        private string episode_filters_str;
        private bool episode_filters;
        private bool resolving_candidate;
        public int Ident { get { return ident; } set { ident = value; } }
        public int Flags { get { return flags; } set { flags = value; } }
        public string Name { get { return name; } set { name = value; } }
        public string Filter { get { return filter; } set { filter = value; } }
        public string NotFilter { get { return not_filter; } set { not_filter = value; } }
        public string Directory { get { return directory; } set { directory = value; } }
        public int Feed { get { return feed; } set { feed = value; } }
        public int Quality { get { return quality; } set { quality = value; } }
        public string Label { get { return label; } set { label = value; } }
        public int PostponeMode { get { return postpone_mode; } set { postpone_mode = value; } }
        public int LastMatch { get { return last_match; } set { last_match = value; } }
        public int SmartEpFilter { get { return smart_ep_filter; } set { smart_ep_filter = value; } }
        public int RepackEpFilter { get { return repack_ep_filter; } set { repack_ep_filter = value; } }
        public string EpisodeFilterStr { get { return episode_filters_str; } set { episode_filters_str = value; } }
        public bool EpisodeFilter { get { return episode_filters; } set { episode_filters = value; } }
        public bool ResolvingCandidate { get { return resolving_candidate; } set { resolving_candidate = value; } }
    }
}
