/*
 * Shows a two-level list: first the engine's torrent labels with their counts, then the torrents
 * under one chosen label with their progress, switched by _state and _selectedLabel.
 * UpdateTorrentList rebuilds the list from the engine singleton on page load, on label selection,
 * on going back, and on engine update events while this window is active. Selecting a torrent
 * opens the details window, creating and registering it on first use, and the context menu offers
 * torrent actions. Back, by button or previous-menu action, climbs from torrents to labels before
 * leaving the window.
 */
using System;
using System.Linq;
using Tortafen.UTorrentEngine;
namespace Tortafen.MyTorrents
{
    class Window_TorrentList : MediaPortal.GUI.Library.GUIWindow
    {
        public Window_TorrentList()
        {
            // The engine is a singleton, so this handler fires whenever torrents change, even
            // while the window is not shown; only the shown window rebuilds its list.
            TorrentEngine.Instance().TorrentsUpdated += new TorrentsUpdated(Window_TorrentList_TorrentsUpdated);
        }

        /// <summary>
        /// Picks what UpdateTorrentList fills the list with and whether back stays in this window.
        /// </summary>
        private enum State
        {
            Labels,
            Torrents
        }
        State _state = State.Labels;

        private void Window_TorrentList_TorrentsUpdated()
        {
            // Updates arriving while another window is active are skipped; OnPageLoad rebuilds the
            // list when the window is shown again.
            if (MediaPortal.GUI.Library.GUIWindowManager.ActiveWindow != GetID) return;
            UpdateTorrentList(true);
        }

        /// <summary>
        /// Clears and refills the list control for the current level, and returns early until the
        /// skin control has been bound.
        /// </summary>
        protected virtual void UpdateTorrentList(bool timed)
        {
            if (torrentList == null) return;
            // The selection index is read before Clear and set again at the end, so periodic
            // refreshes keep the cursor on the same row.
            int selectedIndex = torrentList.SelectedListItemIndex;
            torrentList.Clear();
            if (_state == State.Labels)
            {
                
                foreach (UTorrentLabel label in TorrentEngine.Instance().TorrentSession.Labels)
                {
                    MediaPortal.GUI.Library.GUIListItem item = new MediaPortal.GUI.Library.GUIListItem(string.Format("{0} ({1})",
                        label.Name == "" ? "No label" : label.Name, label.Count));
                    item.AlbumInfoTag = label;
                    torrentList.Add(item);
                }
            }
            else if (_state == State.Torrents)
            {
                foreach (UTorrent torrent in TorrentEngine.Instance().TorrentSession.TorrentsByLabel(_selectedLabel))
                {
                    // Progress is printed with two decimals, e.g. a torrent named "abc" at 45.5
                    // becomes "abc (45.50%)".
                    MediaPortal.GUI.Library.GUIListItem item = new MediaPortal.GUI.Library.GUIListItem(string.Format("{0} ({1:F2}%)",
                        torrent.Name,torrent.Progress));
                    item.AlbumInfoTag = torrent;
                    torrentList.Add(item);
                }
            }

            // The placeholder has no AlbumInfoTag, so clicking it or opening its menu matches
            // neither type and does nothing.
            if (torrentList.ListItems.Count == 0)
            {
                MediaPortal.GUI.Library.GUIListItem item = new MediaPortal.GUI.Library.GUIListItem();
                item.Label = "No torrents.";
                torrentList.Add(item);
            }
            // Counts list items, so an empty level with only the placeholder reports 1.
            MediaPortal.GUI.Library.GUIPropertyManager.SetProperty("#MyTorrents.Count", string.Format("{0}", torrentList.ListItems.Count));
            torrentList.SelectedListItemIndex = selectedIndex;
        }

        /// <summary>
        /// Binds the field to the control with id 5 in the skin file loaded by Init, as id 4 does
        /// for the back button below.
        /// </summary>
        [MediaPortal.GUI.Library.SkinControlAttribute(5)]
        protected MediaPortal.GUI.Library.GUIListControl torrentList = null;
        [MediaPortal.GUI.Library.SkinControlAttribute(4)]
        protected MediaPortal.GUI.Library.GUIButtonControl buttonBack = null;

        public override bool Init()
        {
            return Load(MediaPortal.GUI.Library.GUIGraphicsContext.Skin + @"\MP-MyTorrents_TorrentList.xml");
        }

        public override int GetID
        {
            get { return (int)Window.WINDOW_MYTORRENTS_ALLTORRENTS; }
            // Assignments are ignored, so the window id stays fixed.
            set
            {
                
            }
        }
        protected override void OnPageDestroy(int new_windowId)
        {
            base.OnPageDestroy(new_windowId);
        }

        protected override void OnPageLoad()
        {
            base.OnPageLoad();
            // Each page load resets to the label level, so returning from the details window shows
            // labels again.
            _state = State.Labels;
            UpdateTorrentList(false);
           
        }


        protected override void OnShowContextMenu()
        {
           
            // Only torrent rows get a menu; label rows and the placeholder return here.
            UTorrent selected = torrentList.SelectedListItem.AlbumInfoTag as UTorrent;
            if (selected == null) return;
            Torrent tor = TorrentEngine.Instance().TorrentByHash(selected.Hash);
            Tortafen.MediaPortalExt.Menu menu = new Tortafen.MediaPortalExt.Menu();
            // Start/stop and pause/resume each add one item chosen by the torrent's current state,
            // so the menu always has four items.
            if (tor.Started())
            {
                menu.MenuItems.Add(new MenuItem_StopTorrent(tor));
            }
            else
            {
                menu.MenuItems.Add(new MenuItem_StartTorrent(tor));
            }
            if (tor.Paused())
            {
                menu.MenuItems.Add(new MenuItem_ResumeTorrent(tor));
            }
            else
            {
                menu.MenuItems.Add(new MenuItem_PauseTorrent(tor));
            }
            menu.MenuItems.Add(new MenuItem_RemoveTorrent(tor));
            menu.MenuItems.Add(new MenuItem_LabelTorrent(tor));
            // A null result from Show means no item was chosen, and nothing is run.
            Tortafen.MediaPortalExt.IMenuItem chosen = menu.Show("Torrent actions");
            if (chosen != null)
            {
                chosen.Act();
            }
        }

        protected override void OnClicked(int controlId, MediaPortal.GUI.Library.GUIControl control, MediaPortal.GUI.Library.Action.ActionType actionType)
        {
            if (control == buttonBack)
            {
                OnButtonBack();
            }
            if (control == torrentList)
            {
                if (actionType == MediaPortal.GUI.Library.Action.ActionType.ACTION_SELECT_ITEM)
                {
                   
                    UTorrent selected = torrentList.SelectedListItem.AlbumInfoTag as UTorrent;
                    // A row's AlbumInfoTag holds either a UTorrent or a UTorrentLabel, so at most
                    // one of these casts is non-null.
                    UTorrentLabel label = torrentList.SelectedListItem.AlbumInfoTag as UTorrentLabel;
                    if (selected != null)
                    {
                       
                        // The details window is built once by Init, Restore and LoadSkin, then
                        // added to the manager so later selections reuse it.
                        MediaPortal.GUI.Library.GUIWindow window = MediaPortal.GUI.Library.GUIWindowManager.GetWindow((int)Window.WINDOW_MYTORRENTS_DETAILS);
                        if (window == null)
                        {
                            window = new View_TorrentDetails();
                            window.Init();
                            window.Restore();
                            window.LoadSkin();
                            MediaPortal.GUI.Library.GUIWindowManager.Add(ref window);
                        } 
                        (window as View_TorrentDetails).TorrentHash = (torrentList.SelectedListItem.AlbumInfoTag as UTorrent).Hash;
                        // TorrentHash is set before activation so the window opens for the
                        // selected torrent.
                        MediaPortal.GUI.Library.GUIWindowManager.ActivateWindow((int)Window.WINDOW_MYTORRENTS_DETAILS);
                    }
                    if (label != null)
                    {
                        _selectedLabel = label;
                        _state = State.Torrents;
                        UpdateTorrentList(false);
                    }
                }
            }
            // The base handler runs for every click, including ones handled above.
            base.OnClicked(controlId, control, actionType);
        }

        public override void OnAction(MediaPortal.GUI.Library.Action action)
        {
            // At the torrent level this goes up to the labels and consumes the action; at the
            // label level it falls through to the base handler.
            if (action.wID == MediaPortal.GUI.Library.Action.ActionType.ACTION_PREVIOUS_MENU)
            {
                if (_state == State.Torrents)
                {
                    _selectedLabel = null;
                    _state = State.Labels;
                    UpdateTorrentList(false);
                    return;
                }
            }
            base.OnAction(action);
        }


        void OnButtonBack()
        {

            // Same climb as OnAction; only at the label level does the button leave via
            // ShowPreviousWindow.
            if (_state == State.Torrents)
            {
                _selectedLabel = null;
                _state = State.Labels;
                UpdateTorrentList(false);
                return;
            }

            MediaPortal.GUI.Library.GUIWindowManager.ShowPreviousWindow();
        }

        /// <summary>
        /// The label whose torrents are listed; set on selection and cleared on going back.
        /// </summary>
        UTorrentLabel _selectedLabel = null;
    }





   
}
