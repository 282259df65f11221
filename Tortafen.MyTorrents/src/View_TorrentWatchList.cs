/*
 * Shows the saved watches and runs or removes them. The TorrentWatchlist comes from the
 * constructor and is shared with whoever created the window. Each change made here, a new
 * LastCheck or a removal, is written back with Save at once. Rows carry their WatchItem in
 * AlbumInfoTag, and SelectedWatch reads it back. The No watches. placeholder has no tag, so it
 * yields null and neither a click nor the context menu acts on it.
 */
using System;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Window of the watch list: selecting a watch runs its search, and the context menu removes
    /// it.
    /// </summary>
    class View_TorrentWatchList : GUIWindow
    {
        [SkinControlAttribute(4)]
        protected GUIButtonControl buttonBack = null;
        [SkinControlAttribute(5)]
        protected GUIListControl watchList = null;

        private TorrentWatchlist _watchlist;

        public override int GetID
        {
            get { return (int)Window.WINDOW_MYTORRENTS_WATCHLIST; }
            set { }
        }

        public View_TorrentWatchList(ref TorrentWatchlist watchlist)
        {
            _watchlist = watchlist;
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_WatchList.xml");
        }

        protected override void OnPageLoad()
        {
            UpdateList();
            base.OnPageLoad();
        }

        private void UpdateList()
        {
            // The cursor is kept across rebuilds, including the one after a removal.
            int selected = watchList.SelectedListItemIndex;
            watchList.Clear();
            foreach (WatchItem watch in _watchlist)
            {
                GUIListItem item = new GUIListItem(watch.GetLabel1());
                item.Label2 = watch.GetLabel2();
                item.AlbumInfoTag = watch;
                watchList.Add(item);
            }
            if (watchList.ListItems.Count == 0)
            {
                watchList.Add(new GUIListItem("No watches."));
            }
            watchList.SelectedListItemIndex = selected;
        }

        private WatchItem SelectedWatch()
        {
            GUIListItem item = watchList.SelectedListItem;
            return item == null ? null : item.AlbumInfoTag as WatchItem;
        }

        protected override void OnClicked(int controlId, GUIControl control, MediaPortal.GUI.Library.Action.ActionType actionType)
        {
            if (control == buttonBack)
            {
                GUIWindowManager.ShowPreviousWindow();
            }
            if (control == watchList && actionType == MediaPortal.GUI.Library.Action.ActionType.ACTION_SELECT_ITEM && SelectedWatch() != null)
            {
                WatchItem watch = SelectedWatch();
                watch.DoSearch();
                // Set only after DoSearch returns, and saved at once so the time persists.
                watch.LastCheck = DateTime.Now;
                _watchlist.Save();
            }
            base.OnClicked(controlId, control, actionType);
        }

        protected override void OnShowContextMenu()
        {
            WatchItem watch = SelectedWatch();
            if (watch == null) return;
            GUIDialogMenu dlg = (GUIDialogMenu)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_MENU);
            dlg.Reset();
            dlg.SetHeading("Watch");
            dlg.Add("Remove");
            dlg.DoModal(GetID);
            // The menu's only entry is Remove; closing it without choosing leaves the watch in
            // place.
            if (dlg.SelectedLabelText == "Remove")
            {
                _watchlist.Remove(watch);
                _watchlist.Save();
                UpdateList();
            }
        }
    }
}
