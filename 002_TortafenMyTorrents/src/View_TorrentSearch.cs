using MediaPortal.GUI.Library;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Window of searches of the torrent sites.
    /// </summary>
    class View_TorrentSearch : GUIWindow
    {
        public override int GetID
        {
            get { return 5682; }
            set { }
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_TorrentSearch.xml");
        }
    }
}
