using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using MediaPortal.Configuration;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// The saved watches (WatchItem and SeriesItem), kept as XML in MediaPortal's config folder.
    /// </summary>
    public class TorrentWatchlist : List<WatchItem>
    {
        private const string FileName = "MyTorrents_Watchlist.xml";

        private static XmlSerializer Serializer()
        {
            return new XmlSerializer(typeof(List<WatchItem>), new Type[] { typeof(SeriesItem) });
        }

        /// <summary>
        /// Reads the saved watches; with no file the list is empty.
        /// </summary>
        /// <returns>False when the file cannot be read</returns>
        public bool Load()
        {
            Clear();
            string file = Config.GetFile(Config.Dir.Config, FileName);
            if (!File.Exists(file)) return true;
            try
            {
                using (Stream stream = File.OpenRead(file))
                {
                    AddRange((List<WatchItem>)Serializer().Deserialize(stream));
                }
                Log.Instance().Print(string.Format("Loaded {0} watches", Count));
                return true;
            }
            catch (Exception ex)
            {
                Log.Instance().Print(ex);
                return false;
            }
        }

        public void Save()
        {
            using (Stream stream = File.Create(Config.GetFile(Config.Dir.Config, FileName)))
            {
                Serializer().Serialize(stream, new List<WatchItem>(this));
            }
        }
    }
}
