/*
 * Shows the shared Log's lines in a MediaPortal list window whose controls bind to the fields
 * below by skin ID. Each page load rebuilds the list from the log and publishes the item count.
 * The context menu's Clear empties the log and rebuilds the list, and the back button returns to
 * the previous window.
 */
using System;
using MediaPortal.GUI.Library;
using MediaPortal.Dialogs;

namespace Tortafen.MyTorrents
{
    class View_TorrentLog : GUIWindow
    {
        public override Int32 GetID
        {
            get { return (int)Window.WINDOW_MYTORRENTS_LOG; }
            // Assignments are ignored, so the window ID stays fixed.
            set { }
        }

        /// <summary>
        /// The IDs must match control IDs in the skin XML that Init loads.
        /// </summary>
        [SkinControlAttribute(4)]
        protected GUIButtonControl button_goBack = null;
        [SkinControlAttribute(5)]
        protected GUIListControl logList = null;

        
        public View_TorrentLog()
        {
        }
        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_TorrentLog.xml");
        }
        protected override void OnPageDestroy(int new_windowId)
        {
            base.OnPageDestroy(new_windowId);
        }
        protected override void OnPageLoad()
        {
            UpdateListItems();
            base.OnPageLoad();
        }
        void UpdateListItems()
        {
            // Clearing first keeps repeated page loads from duplicating entries.
            logList.Clear();

            GUIListItem pItem;
            foreach (var s in Log.Instance().Lines)
            {
                pItem = new GUIListItem();
                pItem.Label = s;
                logList.Add(pItem);
            }

            // Published after filling, so three log lines give "3" and an emptied log gives "0".
            GUIPropertyManager.SetProperty("#MyTorrents.Count", String.Format("{0}", logList.ListItems.Count));
        }

        protected override void OnShowContextMenu()
        {
            GUIDialogMenu dlg = (GUIDialogMenu)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_MENU);

            if (dlg == null) return;
            dlg.Reset();
            dlg.SetHeading("Torrent Log");
            dlg.Add("Clear");

            dlg.DoModal(GUIWindowManager.ActiveWindow);

            String selectedMenu = dlg.SelectedLabelText;
            // Null when the menu closes with nothing chosen.
            if (selectedMenu == null) return;
            else if (selectedMenu.Equals("Clear"))
            {
                Log.Instance().Clear();
                UpdateListItems();
            }
        }
        protected override void OnClicked(int controlId, GUIControl control, MediaPortal.GUI.Library.Action.ActionType actionType)
        {
            if (control == button_goBack)
            {
                OnButtonBack(); 
            }

            // The base handler still runs after the back button is handled.
            base.OnClicked(controlId, control, actionType);
        }
        private void OnButtonBack()
        {
            GUIWindowManager.ShowPreviousWindow();
        }

    }
}
