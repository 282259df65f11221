using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using Tortafen.MediaPortalExt;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Menu entry that removes a torrent, asking whether its files go too.
    /// </summary>
    public class MenuItem_RemoveTorrent : IMenuItem
    {
        private Torrent _torrent;

        public MenuItem_RemoveTorrent(Torrent torrent)
        {
            _torrent = torrent;
        }

        public string Label
        {
            get { return "Remove"; }
        }

        public void Act()
        {
            GUIDialogYesNo dlg = (GUIDialogYesNo)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_YES_NO);
            dlg.Reset();
            dlg.SetHeading("Remove also files?");
            dlg.SetLine(1, "Files are removed permanently.");
            dlg.SetLine(2, "Cannot be undone.");
            // No is preselected, so accepting the default keeps the files on disk.
            dlg.SetDefaultToYes(false);
            dlg.DoModal(GUIWindowManager.ActiveWindow);
            // The torrent is removed whatever the answer. The dialog only decides whether its
            // files are removed too, and closing it counts as No.
            _torrent.Remove(dlg.IsConfirmed);
        }
    }
}
