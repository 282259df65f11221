using System.Collections.Generic;
using System.Xml;

namespace Tortafen.TorrentSearch
{
    /// <summary>
    /// The search engines configured in MyTorrents.xml (config/search/engine)
    /// </summary>
    public class TorrentSearchEngine
    {
        private XmlDocument _config;
        private List<ITorrentSearch> _engines;

        /// <summary>
        /// One search engine for every engine element of the file
        /// </summary>
        public List<ITorrentSearch> Engines
        {
            get
            {
                return this._engines;
            }
        }

        /// <summary>
        /// Load the engines
        /// </summary>
        /// <param name="configFile">Path of MyTorrents.xml</param>
        public TorrentSearchEngine(string configFile)
        {
            this._config = new XmlDocument();
            this._config.Load(configFile);
            this._engines = new List<ITorrentSearch>();
            foreach (XmlNode engine in this._config.SelectNodes("config/search/engine"))
            {
                this._engines.Add(new XmlTorrentSearch(engine));
            }
        }

        /// <summary>
        /// Create the search engine of the name
        /// </summary>
        /// <returns>The engine, or null when the file names none so</returns>
        public ITorrentSearch Create(string name)
        {
            foreach (XmlNode engine in this._config.SelectNodes("config/search/engine"))
            {
                if (engine.Attributes["name"].Value == name)
                {
                    return new XmlTorrentSearch(engine);
                }
            }
            return null;
        }
    }
}
