/*
 * Stores one engine response as loosely typed fields. Each setter stores its value unchanged, and
 * nothing is checked or defaulted, so any list that is never set stays null.
 */
using System.Collections.Generic;

namespace Tortafen.UTorrentEngine
{
    public class UTorrentBaseResponse
    {
        private int _build;
        private IList<object[]> _labels;
        private IList<object> _torrents;
        private string _torrentc;
        private IList<object> _rssFeeds;
        private IList<object> _rssFilters;

        public int build
        {
            get { return _build; }
            set { _build = value; }
        }

        /// <summary>
        /// Each label entry is an untyped object array, not a UTorrentLabel.
        /// </summary>
        public IList<object[]> label
        {
            get { return _labels; }
            set { _labels = value; }
        }

        public IList<object> torrents
        {
            get { return _torrents; }
            set { _torrents = value; }
        }

        /// <summary>
        /// A string, unlike the list fields; its content isn't interpreted here.
        /// </summary>
        public string torrentc
        {
            get { return _torrentc; }
            set { _torrentc = value; }
        }

        public IList<object> rssfeeds
        {
            get { return _rssFeeds; }
            set { _rssFeeds = value; }
        }

        public IList<object> rssfilters
        {
            get { return _rssFilters; }
            set { _rssFilters = value; }
        }
    }
}
