/*
 * Defines the saved watch entries behind automatic torrent grabbing. WatchItem supplies two
 * display labels and a search hook that does nothing. SeriesItem shows the series name and quality
 * instead. Its DoSearch queries one configured tracker on a background thread and starts a
 * download for each result whose title contains a wanted episode code, the quality and the source.
 * Series carries the show data, including the next missing episode and a '|'-separated list of
 * missing ones that the search matches against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Text.RegularExpressions;

using MediaPortal.Configuration;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using MediaPortal.Player;
using MediaPortal.Util;

using Tortafen.TorrentSearch;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// The base DoSearch does nothing, so a plain WatchItem only stores a term and two dates.
    /// </summary>
    [Serializable]
    public class WatchItem
    {
        private string _searchTerm;
        private string _label;
        private DateTime _added;
        private DateTime _lastCheck;
        public DateTime Added { get { return _added; } set { _added = value; } }
        public DateTime LastCheck { get { return _lastCheck; } set { _lastCheck = value; } }
        public string SearchTerm { get { return _searchTerm; } set { _searchTerm = value; } }
        public string Label { get { return _label; } set { _label = value; } }
        
        public virtual string GetLabel1()
        {
            return this.SearchTerm;
        }

        public virtual string GetLabel2()
        {
            // Short date form of the current culture.
            return this.Added.ToShortDateString();
        }

        public virtual void DoSearch()
        {
        }
    }

    /// <summary>
    /// The type value selects the search mode: "New episodes" or "Missing episodes". Any other
    /// value searches but downloads nothing.
    /// </summary>
    [Serializable]
    public class SeriesItem : WatchItem
    {
        private Series _show;
        private string _quality;
        private string _source;
        private string _tracker;
        private string _type;
        private string _folder;
        private Boolean _includespecials;
        public Series show { get { return _show; } set { _show = value; } }
        public string quality { get { return _quality; } set { _quality = value; } }
        public string source { get { return _source; } set { _source = value; } }
        public string tracker { get { return _tracker; } set { _tracker = value; } }
        public string type { get { return _type; } set { _type = value; } }
        public string folder { get { return _folder; } set { _folder = value; } }
        public Boolean includespecials { get { return _includespecials; } set { _includespecials = value; } }

        public override string GetLabel1()
        {
            // Requires show to be set; a null show throws here.
            return this.show.Name;
        }

        public override string GetLabel2()
        {
            return this.quality;
        }

        /// <summary>
        /// Runs the tracker search on its own thread so the GUI is not blocked. Any exception,
        /// including an unknown tracker name, ends the search and goes to the log.
        /// </summary>
        public override void DoSearch()
        {
            Thread thread = new Thread(delegate()
            {
                try
                {
                    Log.Instance().Print(string.Format("Automatic search started [{0}]", this.show.Name));
                    Log.Instance().Print(string.Format("Unlocal Episodes [{0}]", this.show.AllUnlocal));
			        Log.Instance().Print(string.Format("Next unlocal Episode [{0}]", this.show.FirstUnlocal));

			        // The engine list is built anew on each search from the TorrentSearch.Config
			        // setting.
			        TorrentSearchEngine tse = new TorrentSearchEngine(Configuration.Instance().Settings["TorrentSearch.Config"] as string);
			        // First() throws when no configured engine has this name. The catch below then
			        // logs it and ends the search.
			        ITorrentSearch ts = tse.Engines.Where(e=>e.Name == this.tracker).First();
			        // Only letters, digits and spaces are kept, so "Marvel's Agents of
			        // S.H.I.E.L.D." becomes "Marvels Agents of SHIELD".
			        string searchString = Regex.Replace(this.show.OriginalName,  @"[^0-9a-zA-Z ]+", "");
			        TorrentMatchList matches = ts.Search(searchString, "Default", null);
                    Log.Instance().Print(string.Format("Search {0} on {1} Sort {2} Count {3}", searchString, ts.Name, "Default", matches.Count));

                    switch (this.type)
                    {
                        // Every result containing FirstUnlocal, quality and source starts a
                        // download, so several matching releases are each started. IndexOf is
                        // case-sensitive, and an empty quality or source matches any title.
                        case "New episodes":
                            int count = 0;
                            Log.Instance().Print(string.Format("Searching for episode [{0}]", show.FirstUnlocal));
                            
                            foreach (TorrentMatch m in matches)
                            {
                                if (m.Title.IndexOf(this.show.FirstUnlocal) != -1 && m.Title.IndexOf(this.quality) != -1 && m.Title.IndexOf(this.source) != -1)
                                {
                                    count++;
                                    Log.Instance().Print(string.Format("Match {0}", m.Title));
                                    TorrentEngine.Instance().StartDownloading(m.Url, "", true, m.cookie, m.Id, "", "", this.folder);
                                }
                            }
                            
                            Log.Instance().Print(string.Format("[{0}] matches found", count));
                            break;
                        case "Missing episodes":
                            // "S01E02|S01E05|S00E01" gives three codes. Without includespecials,
                            // codes starting with S00 are dropped, leaving S01E02 and S01E05.
                            List<string> eps = this.show.AllUnlocal.Split(new char[] { '|' }).ToList<string>();
                            eps = this.includespecials ? eps : (from e in eps where !e.StartsWith("S00") select e).ToList<string>();
                            foreach (TorrentMatch m in matches)
                            {
                                foreach (string ep in eps)
                                {
                                    // Reset for each result and episode pair, so each log line
                                    // reports 0 or 1.
                                    int found = 0;
                                    Log.Instance().Print(string.Format("Searching for episode [{0}]", ep));
                                    
                                    if (m.Title.Contains(ep) && m.Title.IndexOf(this.quality) != -1 && m.Title.IndexOf(this.source) != -1)
                                    {
                                        found++;
                                        Log.Instance().Print(string.Format("Match {0}", m.Title));
                                        TorrentEngine.Instance().StartDownloading(m.Url, "", true, m.cookie, m.Id, "", "", this.folder);
                                    }

                                    // Logs the result's title, not the episode code.
                                    Log.Instance().Print(string.Format("[{0}] matches found for episodes [{1}]", found, m.Title));
                                }
                                
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch(Exception ex)
                {
                    Log.Instance().Print(ex);
                }
            });
            // A background thread does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Name = "MyTorrents Autograbber";
            thread.Start();
        }
    }

	/// <summary>
	/// Show data used by the watcher. FirstUnlocal is one episode code and AllUnlocal is the
	/// '|'-separated list that DoSearch splits.
	/// </summary>
	[Serializable]
	public class Series
	{
		private string _id;
		private string _name;
		private string _originalname;
		private string _description;
		private string _rating;
		private string _genres;
		private string _poster;
        private string _firstUnlocal;
        private string _allUnlocal;

		public string ID { get { return _id; } set { _id = value; } }
		public string Name { get { return _name; } set { _name = value; } }
		public string OriginalName { get { return _originalname; } set { _originalname = value; } }
		public string Description { get { return _description; } set { _description = value; } }
		public string Rating { get { return _rating; } set { _rating = value; } }
		public string Genres { get { return _genres; } set { _genres = value; } }
		public string Poster { get { return _poster; } set { _poster = value; } }
		public string FirstUnlocal { get { return _firstUnlocal; } set { _firstUnlocal = value; } }
		public string AllUnlocal { get { return _allUnlocal; } set { _allUnlocal = value; } }
	}
}
