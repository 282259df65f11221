using MediaPortal.GUI.Library;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Window of the active torrents.
    /// </summary>
    class Window_ActiveTorrentList : GUIWindow
    {
        public override int GetID
        {
            get { return 5680; }
            set { }
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_ActiveTorrentList.xml");
        }
    }
}
