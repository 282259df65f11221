using MediaPortal.GUI.Library;
using Tortafen.UTorrentEngine;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Window of a torrent's files and details, as TorrentDetailsView makes them; selecting a file
    /// or its context menu opens TorrentDetailsView's file menu.
    /// </summary>
    class View_TorrentDetails : GUIWindow
    {
        /// <summary>
        /// These ids must match the control ids in the skin file. A missing control leaves its
        /// field null.
        /// </summary>
        [SkinControlAttribute(4)]
        protected GUIButtonControl buttonBack = null;
        [SkinControlAttribute(5)]
        protected GUIListControl fileList = null;

        private string _torrentHash;
        private TorrentDetailsView _details = new TorrentDetailsView();

        /// <summary>
        /// Hash of the torrent the window shows.
        /// </summary>
        public string TorrentHash
        {
            get { return _torrentHash; }
            set { _torrentHash = value; }
        }

        /// <summary>
        /// The id is fixed, so setting it has no effect.
        /// </summary>
        public override int GetID
        {
            get { return (int)Window.WINDOW_MYTORRENTS_DETAILS; }
            set { }
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_TorrentDetails.xml");
        }

        protected override void OnPageLoad()
        {
            UpdateFileList();
            base.OnPageLoad();
        }

        /// <summary>
        /// The files as TorrentDetailsView lists them; it also sets the #MyTorrents.Details.*
        /// properties.
        /// </summary>
        private void UpdateFileList()
        {
            // The selection is kept by index. After the files change it may point at a different
            // entry.
            int selected = fileList.SelectedListItemIndex;
            fileList.Clear();
            // A hash with no torrent, such as one removed meanwhile, leaves the list empty.
            Torrent torrent = TorrentEngine.Instance().TorrentByHash(_torrentHash);
            if (torrent != null)
            {
                foreach (GUIListItem item in _details.GetTorrentDetails(torrent.uTorrent))
                {
                    fileList.Add(item);
                }
            }
            fileList.SelectedListItemIndex = selected;
        }

        private UTorrentFile SelectedFile()
        {
            GUIListItem item = fileList.SelectedListItem;
            // Rows whose tag is not a UTorrentFile give null, so the file menus open only for
            // files.
            return item == null ? null : item.AlbumInfoTag as UTorrentFile;
        }

        protected override void OnShowContextMenu()
        {
            UTorrentFile file = SelectedFile();
            // A row that is not a file opens no menu.
            if (file == null) return;
            _details.TorrentDetailsContextMenu(file, fileList.SelectedListItemIndex);
            // The list is refilled so it shows what the menu changed.
            UpdateFileList();
        }

        protected override void OnClicked(int controlId, GUIControl control, MediaPortal.GUI.Library.Action.ActionType actionType)
        {
            if (control == buttonBack)
            {
                GUIWindowManager.ShowPreviousWindow();
            }
            // The check uses the selected row, so a click on a details row does nothing.
            if (control == fileList && actionType == MediaPortal.GUI.Library.Action.ActionType.ACTION_SELECT_ITEM && SelectedFile() != null)
            {
                _details.TorrentDetailsOnClick(SelectedFile(), fileList.SelectedListItemIndex);
                UpdateFileList();
            }
            base.OnClicked(controlId, control, actionType);
        }
    }
}
