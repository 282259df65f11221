using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using Tortafen.MediaPortalExt;
using Tortafen.UTorrentEngine;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Menu entry that gives a torrent one of the session's labels or a new one typed in.
    /// </summary>
    public class MenuItem_LabelTorrent : IMenuItem
    {
        private Torrent _torrent;

        public MenuItem_LabelTorrent(Torrent torrent)
        {
            _torrent = torrent;
        }

        public string Label
        {
            get { return "Label"; }
        }

        public void Act()
        {
            IUTorrentClient session = TorrentEngine.Instance().TorrentSession;
            UTorrentLabelList labels = session.Labels;
            GUIDialogMenu dlg = (GUIDialogMenu)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_MENU);
            dlg.Reset();
            dlg.SetHeading("Label");
            foreach (UTorrentLabel label in labels)
            {
                dlg.Add(label.Name);
            }
            // "New label" is added after the session's labels, so its index always equals
            // labels.Count. The index check below depends on this order.
            dlg.Add("New label");
            dlg.DoModal(GUIWindowManager.ActiveWindow);
            // A negative index means the menu was closed without a choice, so the label stays
            // unchanged.
            if (dlg.SelectedLabel < 0) return;
            string name = dlg.SelectedLabelText;
            // The check goes by index, not text, so a session label that is itself named "New
            // label" is applied as it stands.
            if (dlg.SelectedLabel == labels.Count)
            {
                VirtualKeyboard keyboard = (VirtualKeyboard)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_VIRTUAL_KEYBOARD);
                keyboard.Reset();
                keyboard.DoModal(GUIWindowManager.ActiveWindow);
                // Cancelling the keyboard keeps the old label. A confirmed empty text is passed on
                // as the new name.
                if (!keyboard.IsConfirmed) return;
                name = keyboard.Text;
            }
            session.ChangeLabel(_torrent.uTorrent.Hash, name);
        }
    }
}
