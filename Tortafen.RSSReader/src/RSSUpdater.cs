/*
 * Drives periodic refreshes. A System.Timers timer calls RSSChannelManager.UpdateChannels(false)
 * on each tick, so only expired channels are updated, and Start also runs one pass at once.
 */
using System.Timers;

namespace Tortafen.RSSReader
{
    /// <summary>
    /// RSS Updater: main use update channels
    /// </summary>
    public class RSSUpdater
    {
        private Timer _updateTimer;
        #region Constructors
		public RSSUpdater()
        {
            _updateTimer = new System.Timers.Timer();
            _updateTimer.Elapsed += new ElapsedEventHandler(_updateTimer_Elapsed);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Update Timer fired: Update channels.
        /// </summary>
        private void _updateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RSSChannelManager.Instance().UpdateChannels(false);
        }
        #endregion

        #region Member functions
        public void Start(long interval)
        {
            // Interval is in milliseconds and must be positive, or the timer throws
            // ArgumentException.
            _updateTimer.Interval = interval;
            _updateTimer.Enabled = true;
            _updateTimer_Elapsed(this, null);
        }

        public void Stop()
        {
            // Disabling stops future ticks; updates already started by UpdateChannels keep
            // running.
            _updateTimer.Enabled = false;
        }
        #endregion    

    }
}
