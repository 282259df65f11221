/*
 * Lets the user browse RSS channels and send a feed item to the torrent client. The list shows
 * either the manager's channels or, once _channel is set, that channel's items. UpdateList
 * rebuilds it from whichever state holds. Each row carries its channel or item in AlbumInfoTag, so
 * a click can tell them apart. Back, from the button or the remote, first returns from items to
 * channels.
 */
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using Tortafen.RSSReader;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Window of the RSS channels of MyTorrents.xml, then of a channel's items; a chosen item
    /// goes to the torrent client.
    /// </summary>
    class View_TorrentRSS : GUIWindow
    {
        [SkinControlAttribute(4)]
        protected GUIButtonControl buttonBack = null;
        [SkinControlAttribute(5)]
        protected GUIListControl rssList = null;

        /// <summary>
        /// The channel whose items are listed, or null for the list of channels.
        /// </summary>
        private IRSSChannel _channel;

        public View_TorrentRSS()
        {
            // Subscribed in the constructor, so updates can arrive while the window is not shown;
            // UpdateList returns early while the list control is unbound.
            RSSChannelManager.Instance().RSSChannelUpdated += new RSSChannelUpdated(ChannelUpdated);
        }

        public override int GetID
        {
            get { return (int)Window.WINDOW_MYTORRENTS_RSS; }
            set { }
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_TorrentRSS.xml");
        }

        /// <summary>
        /// Lists the channels and updates the expired ones.
        /// </summary>
        protected override void OnPageLoad()
        {
            base.OnPageLoad();
            // Each visit starts at the channel list, even if items were shown when the window was
            // left.
            _channel = null;
            UpdateList();
            // Runs after the first fill, so known channels show at once and each RSSChannelUpdated
            // event redraws the list.
            RSSChannelManager.Instance().UpdateChannels(false);
        }

        private void ChannelUpdated(IRSSChannel channel)
        {
            // The items of an open channel are left alone, so an update never swaps out the list
            // being read.
            if (_channel == null) UpdateList();
        }

        private void UpdateList()
        {
            if (rssList == null) return;
            // The cursor position is kept across the rebuild; opening a channel sets it to 0
            // beforehand, so the items start at the top.
            int selected = rssList.SelectedListItemIndex;
            rssList.Clear();
            if (_channel == null)
            {
                foreach (IRSSChannel channel in RSSChannelManager.Instance().Channels.ToArray())
                {
                    // A channel without a title is listed by its URL.
                    GUIListItem item = new GUIListItem(channel.Title ?? channel.Url);
                    item.Label2 = channel.Description;
                    item.AlbumInfoTag = channel;
                    rssList.Add(item);
                }
            }
            else
            {
                foreach (RSSItem rssItem in _channel.Items)
                {
                    GUIListItem item = new GUIListItem(rssItem.Title);
                    item.Label2 = rssItem.PublishDate.ToString("yyyy-MM-dd HH:mm");
                    item.AlbumInfoTag = rssItem;
                    rssList.Add(item);
                }
            }
            rssList.SelectedListItemIndex = selected;
        }

        protected override void OnClicked(int controlId, GUIControl control, MediaPortal.GUI.Library.Action.ActionType actionType)
        {
            if (control == buttonBack)
            {
                // Routed through OnAction rather than closing directly, so the button also steps
                // from items back to channels first.
                OnAction(new MediaPortal.GUI.Library.Action(MediaPortal.GUI.Library.Action.ActionType.ACTION_PREVIOUS_MENU));
            }
            if (control == rssList && actionType == MediaPortal.GUI.Library.Action.ActionType.ACTION_SELECT_ITEM && rssList.SelectedListItem != null)
            {
                object selected = rssList.SelectedListItem.AlbumInfoTag;
                if (selected is IRSSChannel)
                {
                    _channel = (IRSSChannel)selected;
                    rssList.SelectedListItemIndex = 0;
                    UpdateList();
                }
                if (selected is RSSItem)
                {
                    RSSItem rssItem = (RSSItem)selected;
                    GUIDialogYesNo dlg = (GUIDialogYesNo)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_YES_NO);
                    dlg.Reset();
                    dlg.SetHeading("Download torrent?");
                    dlg.SetLine(1, rssItem.Title);
                    dlg.DoModal(GetID);
                    if (dlg.IsConfirmed)
                    {
                        // The item's link goes to the client with no cookie or id; the
                        // notification flag comes from the Torrent.Notifications setting.
                        TorrentEngine.Instance().StartDownloading(rssItem.Link, "", System.Convert.ToBoolean(Configuration.Instance().Settings["Torrent.Notifications"]), null, null, "", "", "");
                    }
                }
            }
            base.OnClicked(controlId, control, actionType);
        }

        /// <summary>
        /// Back goes from a channel's items up to the channels before it leaves the window.
        /// </summary>
        public override void OnAction(MediaPortal.GUI.Library.Action action)
        {
            // Returning here keeps the window open; any other action, or back from the channel
            // list, goes to the base window.
            if (action.wID == MediaPortal.GUI.Library.Action.ActionType.ACTION_PREVIOUS_MENU && _channel != null)
            {
                _channel = null;
                UpdateList();
                return;
            }
            base.OnAction(action);
        }
    }
}
