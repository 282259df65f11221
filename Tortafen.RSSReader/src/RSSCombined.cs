/*
 * Presents several RSSChannel objects as one channel. Update refreshes each child in turn and then
 * stamps the update time, and Expired compares that stamp with ExpireTime. Items merges every
 * child's items into a new list sorted newest first. Language, Link and Url return fixed text and
 * ignore assignment.
 */
using System;
using System.Collections.Generic;

namespace Tortafen.RSSReader
{
    public class RSSCombined :IRSSChannel, IChannel
    {
        #region Members
        private string _mytitle;
        private string _mydescription;
        private List<RSSChannel> _channels;
        private DateTime _updated;
        private TimeSpan _expireTime;
        #endregion

        #region Constructors
        /// <summary>
        /// ExpireTime starts at zero and Updated at DateTime.MinValue, so Expired returns true
        /// until Update has run, and afterwards as soon as any time has passed.
        /// </summary>
        public RSSCombined(string myTitle, string myDescription)
        {
            System.Diagnostics.Debug.WriteLine("Constructing 'Combined' Channel");

            this._mytitle = myTitle;
            this._mydescription = myDescription;

            this._channels = new List<RSSChannel>();
        }
        #endregion

        #region Properties
        private string type;
        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        public TimeSpan ExpireTime
        {
            get
            {
                return this._expireTime;
            }
            set
            {
                this._expireTime = value;
            }
        }

        public List<RSSChannel> Channels
        {
            get
            {
                return this._channels;
            }
        }
        #endregion

        #region IRSSChannel Members

        public string Description
        {
            get
            {
                return this._mydescription;
            }
            set
            {
                this._mydescription = value;
            }
        }

        public string Title
        {
            get
            {
                return this._mytitle;
            }
            set
            {
                this._mytitle = value;
            }
        }

        public bool Expired()
        {
            // Example: Updated 10:00, ExpireTime 30 minutes, now 10:45 gives a 45-minute
            // difference, which exceeds 30, so the channel counts as expired; a difference of
            // exactly 30 minutes does not.
            TimeSpan diff = DateTime.Now - this.Updated;
            return diff > this.ExpireTime;
        }

        public void Update()
        {
            // Children update one after another on the calling thread; the timestamp is set only
            // after all of them return, so an exception from a child leaves Updated unchanged.
            foreach (RSSChannel channel in this.Channels)
            {
                channel.Update();
            }
            this._updated = DateTime.Now;
        }

        public DateTime Updated
        {
            get
            {
                return this._updated;
            }
            set
            {
                this._updated = value;
            }
        }

        public RSSItemList Items
        {
            get
            {
                // A new list is built on every read, so the result is a snapshot of the children's
                // current items, ordered by RSSItemListComparer.
                RSSItemList myItemList = new RSSItemList();
                foreach (RSSChannel channel in this.Channels)
                {
                    foreach (RSSItem item in channel.Items)
                    {
                        myItemList.Add(item);
                    }
                }
                myItemList.SortByDate();
                return myItemList;
            }
        }

        public string Language
        {
            get
            {
                return "Combined";
            }
            set
            {
            }
        }

        public string Link
        {
            get
            {
                return "Not applicable";
            }
            set
            {
            }
        }

        /// <summary>
        /// Resets each child but leaves Updated as it was.
        /// </summary>
        public void Reset()
        {
            foreach (RSSChannel channel in this.Channels)
            {
                channel.Reset();
            }
        }

        public string Url
        {
            get
            {
                // All combined channels share this Url, so RSSChannelManager.Add would keep only
                // the latest one added.
                return "Not applicable.";
            }
            set
            {
            }
        }
        #endregion
    }
}
