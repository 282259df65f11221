using System;
using System.Net;
using System.Text.RegularExpressions;

namespace Tortafen.RSSReader
{
    /// <summary>
    /// Interface that defines common functions and properties of a channel
    /// </summary>
    public interface IChannel
    {
        /// <summary>
        /// Gets or sets the channel url
        /// </summary>
        string Url { get; set; }
		string Type { get; set; }
    }

    /// <summary>
    /// Interface that defines common functions and properties of a RSS channel.
    /// </summary>
    public interface IRSSChannel : IChannel
    {
        /// <summary>
        /// Gets or sets the description of the RSS channel.
        /// Description may only contain one line of text.
        /// </summary>
        string Description { get; set; }
		/// <summary>
        /// Gets or sets the time after which the channel is considered expired.
        /// </summary>
        TimeSpan ExpireTime { get; set; }
		/// <summary>
        /// Checks wheather the channel has expired
        /// </summary>
        /// <returns>true if expired</returns>
        bool Expired();
        /// <summary>
        /// Updates all channel fields from the RSS feed
        /// </summary>
        void Update();
        /// <summary>
        /// Gets the RSS channel item list.
        /// </summary>
        RSSItemList Items { get; }
        /// <summary>
        /// Gets or sets the langauge in which RSS channel is written.
        /// </summary>
        string Language { get; set; }
        /// <summary>
        /// Gets or sets the link of the RSS channel's HTML presentation
        /// as opposed to raw XML file.
        /// </summary>
        string Link { get; set; }
        /// <summary>
        /// Resets the RSS channel object into initial state (empty).
        /// </summary>
        void Reset();
        /// <summary>
        /// Gets or sets the RSS channel title
        /// </summary>
        string Title { get; set; }
        /// <summary>
        /// Gets or sets the channel update time
        /// </summary>
        DateTime Updated { get; set; }
        /// <summary>
        /// Gets or sets the channel url
        /// </summary>
        new string Url { get; set; }
        /// <summary>
        /// "new" hides the IChannel members of the same name; the single public properties in
        /// RSSChannel implement both.
        /// </summary>
        new string Type { get; set; }

    }

    /// <summary>
    /// Event delegate definition for RSS channel updates.
    /// </summary>
    /// <param name="channel">RSS Channel that was updated</param>
    public delegate void RSSChannelUpdated(IRSSChannel channel);

    /// <summary>
    /// Event delegate definition for RSS channel adds.
    /// </summary>
    /// <param name="channel">RSS Channel that was added</param>
    public delegate void RSSChannelAdded(IRSSChannel channel);

    delegate void ChannelUpdate();
    /// <summary>
    /// The class defines properties of a RSS or Atom channel
    /// </summary>
    public class RSSChannel : IRSSChannel
    {
        private string _title;
        private string _language;
        private string _description;
        private string _link;
        private RSSItemList _itemList;
        private DateTime _updated;
        private string _url;
        private string _type;
        private TimeSpan _expireTime;
        private Regex _transform = null;
        private string _basedllink = null;

        #region IChannel Members
        public string Type
        {
            get { return this._type; }
            set { this._type = value; }
        }
        public TimeSpan ExpireTime { get { return this._expireTime; } set { this._expireTime = value; } }
        public Regex Transform { get { return this._transform; } set { this._transform = value; } }
        public string BaseDownloadLink { get { return this._basedllink; } set { this._basedllink = value; } }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }

        }

        public string Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string Link
        {
            get
            {
                return _link;
            }
            set
            {
                _link = value;
            }
        }

        public RSSItemList Items
        {
            get
            {
                return _itemList;
            }
        }


        public DateTime Updated
        {
            get
            {
                return _updated;
            }
            set
            {
                _updated = value;
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        #endregion

        /// <summary>
        /// Constructor - creates a new instance of a RSS Channel
        /// </summary>
        /// <param name="url">RSS Channel URL</param>
        public RSSChannel(string url)
        {
            _itemList = new RSSItemList();
            _url = url;
        }
        /// <summary>
        /// Items starts empty. Supplying a non-null transform makes Update use the transform parse
        /// path for every response.
        /// </summary>
        public RSSChannel(string url, Regex Transform, string BaseDownload)
        {
            _itemList = new RSSItemList();
            _url = url;
            _transform = Transform;
            _basedllink = BaseDownload;
        }
		/// <summary>
        /// Checks wheather the channel has expired
        /// </summary>
        /// <returns>true if expired</returns>
        public bool Expired()
        {
            // Uses local time, matching the DateTime.Now stamp in Update. Just after Reset,
            // Updated is tick zero, so the difference is about two thousand years and the channel
            // counts as expired.
            TimeSpan diff = DateTime.Now - this.Updated;
            // Strictly greater: with the default ExpireTime of zero, any time elapsed since the
            // last update makes the channel expired.
            return diff > this.ExpireTime;
        }

        /// <summary>
        /// Resets the RSS Channel object into initial state.
        /// </summary>
        public void Reset()
        {
            // Reset clears fields to empty strings, while a newly constructed channel leaves them
            // null. Url, Type, ExpireTime, Transform and BaseDownloadLink are kept.
            _language = _title = _description = _link = "";
            // Tick zero is the earliest DateTime, so a reset channel always reads as expired.
            _updated = new DateTime(0);
            // A fresh list replaces the old one instead of clearing it, so a caller still holding
            // the previous Items reference keeps the old items.
            _itemList = new RSSItemList();
        }
        /// <summary>
        /// Updates all channel fields from the RSS feed
        /// </summary>
        public void Update()
        {
            try
            {
                WebRequest req = HttpWebRequest.Create(this.Url);
                using (WebResponse res = req.GetResponse())
                {
                    // The parsers take the channel by ref, so a local of the interface type is
                    // needed; "this" cannot be passed by ref.
                    IRSSChannel c = this;
                    // When a transform is set it takes precedence and the content type is never
                    // inspected.
                    if (this._transform != null)
                    {
                        RSSParser.Parse(ref c, res.GetResponseStream(), this.Url, this._transform, this._basedllink);
                    }
                    else
                    {
                        // The type is read without parameters such as "; charset=utf-8"; a generic
                        // XML type is read as RSS. Any other type is no feed: nothing is read and
                        // the update time stays as it was.
                        switch (res.ContentType.Split(';')[0].Trim())
                        {
                            case "application/rss+xml":
                            case "application/xml":
                            case "text/xml":
                                RSSParser.Parse(ref c, res.GetResponseStream(), Url);
                                break;
                            case "application/atom+xml":
                                RSSParser.ParseAtom(ref c, res.GetResponseStream(), Url);
                                break;
                            default:
                                return;
                        }
                    }
                    // Set after a parse, so Expired() counts from this moment. It is skipped when
                    // an exception is thrown, so a failed fetch leaves the old time in place.
                    _updated = DateTime.Now; // update channel time
                }
            }
            catch (Exception ex)
            {
                this.Title = "Connection failed.";
                this.Description = ex.Message;
            }
        }
    }
}
