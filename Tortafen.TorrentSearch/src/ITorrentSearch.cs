using System.Collections.Generic;
using System.Net;

namespace Tortafen.TorrentSearch
{
    /// <summary>
    /// Specification of torrent search object
    /// </summary>
    public interface ITorrentSearch
    {
        /// <summary>
        /// Untyped key/value settings; callers must know the keys and cast the values themselves.
        /// </summary>
        System.Collections.Hashtable Parameters { get; }
        /// <summary>
        /// Name of instance, not forced to be unique
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Search torrents
        /// </summary>
        /// <param name="searchString">Search string</param>
        /// <param name="order">How to order results</param>
        /// <param name="id">ID for user reference</param>
        /// <returns>Matches</returns>
        TorrentMatchList Search(string searchString, string order, object id);
        /// <summary>
        /// Search torrents and return raw json/xml from server
        /// </summary>
        /// <param name="searchString">Search string</param>
        /// <param name="order">How to order results</param>
        /// <param name="id">ID for user reference</param>
        /// <returns>Xml string</returns>
        string RawSearch(string searchString, string order, object id);
        /// <summary>
        /// All possible sort methods for site
        /// </summary>
        /// <returns></returns>
        List<string> SortMethods();
        /// <summary>
        /// Does search site have the requested specific option
        /// </summary>
        /// <param name="option">Option to ask</param>
        /// <returns></returns>
        bool HasOption(string option);
        /// <summary>
        /// Get authenticated response
        /// </summary>
        HttpWebResponse Login();
    }
}
