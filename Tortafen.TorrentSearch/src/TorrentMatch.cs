/*
 * Holds torrent search results and orders them. TorrentMatch carries one result's fields,
 * TorrentMatchList is a List of those matches tagged with the caller's search id, and
 * TorrentMatchListSort is an IComparer that can be passed to List.Sort to order matches from
 * largest to smallest by the field that its IType string selects.
 */
using System;
using System.Collections.Generic;

namespace Tortafen.TorrentSearch
{
    /// <summary>
    /// Comparison object for torrent sorting
    /// </summary>
    class TorrentMatchListSort : IComparer<TorrentMatch>
    {
        /// <summary>
        /// Only _itype affects Compare; _name and _iname are only stored and returned through their
        /// properties.
        /// </summary>
        private string _name;
        private string _iname;
        private string _itype;

        public string Name
        {
            get
            {
                return this._name;
            }
        }
        public string IName
        {
            get
            {
                return this._iname;
            }
        }
        public string IType
        {
            get
            {
                return this._itype;
            }
        }

        public TorrentMatchListSort(string name, string iname, string itype)
        {
            this._name = name;
            this._iname = iname;
            this._itype = itype;
        }
        /// <summary>
        /// Gives descending order: the larger value returns -1 so it sorts first. For example, with
        /// IType "Seeds", x.Seed 50 and y.Seed 10 give -1, so x comes before y. A null on either
        /// side counts as equal to the other item.
        /// </summary>
        public int Compare(TorrentMatch x, TorrentMatch y)
        {
            if (x == null || y == null)
                return 0;
            // The IType text must match a case exactly, including letter case, because a switch on
            // strings is ordinal.
            switch (this.IType)
            {
                case "Seeds":
                    if (x.Seed == y.Seed)
                        return 0;
                    else
                        return x.Seed > y.Seed ? -1 : 1;
                case "Leech":
                    if (x.Leech == y.Leech)
                        return 0;
                    else
                        return x.Leech > y.Leech ? -1 : 1;
                case "Size":
                    if (x.Size == y.Size)
                        return 0;
                    else
                        return x.Size > y.Size ? -1 : 1;
                case "Date":
                    // Dates compare by Ticks, so the later date sorts first.
                    if (x.Date.Ticks == y.Date.Ticks)
                        return 0;
                    return x.Date.Ticks > y.Date.Ticks ? -1 : 1;
            }
            // An IType with no case makes every pair equal; since List.Sort is not stable, the
            // resulting order is then unspecified.
            return 0;
        }
    }
    /// <summary>
    /// List holder of torrent objects
    /// </summary>
    public class TorrentMatchList : List<TorrentMatch>
    {
        /// <summary>
        /// Set only by the constructor and has no setter, so it keeps the value given when the list
        /// was created.
        /// </summary>
        private object _id;
        /// <summary>
        /// ID of torrent search
        /// </summary>
        public object Id
        {
            get
            {
                return this._id;
            }
        }
        /// <summary>
        /// Instantiate new torrent match list
        /// </summary>
        /// <param name="id">ID of torrent search</param>
        public TorrentMatchList(object id)
        {
            this._id = id;
        }
    }
    /// <summary>
    /// One search result of a torrent site
    /// </summary>
    public class TorrentMatch
    {
        private string _title;
        private string _url;
        /// <summary>
        /// Stored as a double, so byte counts above the int range fit.
        /// </summary>
        private double _size;
        private int _seed;
        private int _leech;
        /// <summary>
        /// Left unset, this is DateTime.MinValue with 0 ticks, which puts the match last when
        /// sorting by "Date".
        /// </summary>
        private DateTime _date;
        private string _cookie;
        private object _id;

        public string Title
        {
            get { return this._title; }
            set { this._title = value; }
        }
        /// <summary>
        /// Address of the .torrent file
        /// </summary>
        public string Url
        {
            get { return this._url; }
            set { this._url = value; }
        }
        /// <summary>
        /// Size in bytes
        /// </summary>
        public double Size
        {
            get { return this._size; }
            set { this._size = value; }
        }
        public int Seed
        {
            get { return this._seed; }
            set { this._seed = value; }
        }
        public int Leech
        {
            get { return this._leech; }
            set { this._leech = value; }
        }
        public DateTime Date
        {
            get { return this._date; }
            set { this._date = value; }
        }
        /// <summary>
        /// Session cookie of the site that must go with the download, or null
        /// </summary>
        public string cookie
        {
            get { return this._cookie; }
            set { this._cookie = value; }
        }
        /// <summary>
        /// The site's id of the torrent
        /// </summary>
        public object Id
        {
            get { return this._id; }
            set { this._id = value; }
        }
    }
}
