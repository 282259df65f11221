/*
 * Keeps one shared list of feed channels keyed by URL and refreshes them in the background.
 * Instance creates the single manager on first call. Add replaces any channel with the same Url
 * and raises RSSChannelAdded. UpdateChannels starts each due channel's Update through an
 * asynchronous delegate call. The completion callback then raises RSSChannelUpdated for that
 * channel on the worker thread rather than on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Timers;

namespace Tortafen.RSSReader
{
    // singleton pattern
    // sample usage at: http://en.wikipedia.org/wiki/Singleton_pattern
    public class RSSChannelManager
    {
        #region members
        /// <summary>
        /// Channels returns this list itself, not a copy, so callers see and can change it
        /// directly.
        /// </summary>
        private List<IRSSChannel> _cached;
        #endregion

        public List<IRSSChannel> Channels { get { return this._cached; } }

        #region Events
        public event RSSChannelUpdated RSSChannelUpdated;
        public event RSSChannelAdded RSSChannelAdded;
        #endregion

        #region Constructors
        internal RSSChannelManager()
        {
            this._cached = new List<IRSSChannel>();
        }
        #endregion

        #region Singleton pattern
        private static RSSChannelManager _instance = null;
        public static RSSChannelManager Instance()
        {
            if (_instance == null)
            {
                _instance = new RSSChannelManager();
            }
            return _instance;
        }
        #endregion 

        #region Member functions
        /// <summary>
        /// Linear search using culture-sensitive CompareTo; returns the first channel whose Url
        /// compares equal, or null when none does.
        /// </summary>
        public IRSSChannel Channel(string url)
        {
            foreach (IRSSChannel channel in this._cached)
            {
                if (channel.Url.CompareTo(url) == 0)
                {
                    return channel;
                }
            }
            return null;
        }

        internal void Add(IRSSChannel channel)
        {
            // Iterates a ToArray snapshot so Remove can run on the live list without breaking
            // enumeration; every earlier entry with the same Url is dropped before the new one is
            // appended at the end.
            foreach (IRSSChannel cached in this._cached.ToArray())
            {
                if (cached.Url.CompareTo(channel.Url) == 0)
                {
                    this._cached.Remove(cached);
                }
            }

            this._cached.Add(channel);
            if (this.RSSChannelAdded != null)
                this.RSSChannelAdded(channel);
        }

        internal void ChannelUpdated(IRSSChannel channel)
        {
            if (this.RSSChannelUpdated != null)
                this.RSSChannelUpdated(channel);
        }

        private void ChannelUpdated(IAsyncResult ar)
        {
            ChannelUpdate del = ar.AsyncState as ChannelUpdate;
            if (del != null)
            {
                del.EndInvoke(ar);
                try
                {
                    // del.Target is the channel, because the delegate was built from that
                    // channel's Update method; exceptions thrown by RSSChannelUpdated handlers are
                    // dropped here.
                    this.ChannelUpdated(del.Target as IRSSChannel);
                }
                catch (Exception)
                {
                }
            }
        }



        /// <summary>
        /// Update channels if they're expired.
        /// </summary>
        public void UpdateChannels(bool force)
        {
            foreach (IRSSChannel channel in this.Channels)
            {
                if (force || channel.Expired())
                {
                    // The delegate itself is passed as async state so the callback can call
                    // EndInvoke on it and recover the channel from its Target.
                    ChannelUpdate del = new ChannelUpdate(channel.Update);
                    // Initiate the Asychronous call.
                    del.BeginInvoke(new AsyncCallback(ChannelUpdated), del);
                }
            }
        }
        #endregion
    }
}
