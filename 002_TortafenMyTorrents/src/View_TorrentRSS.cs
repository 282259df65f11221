using MediaPortal.GUI.Library;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Window of the RSS channels and their items.
    /// </summary>
    class View_TorrentRSS : GUIWindow
    {
        public override int GetID
        {
            get { return 5683; }
            set { }
        }

        public override bool Init()
        {
            return Load(GUIGraphicsContext.Skin + @"\MP-MyTorrents_TorrentRSS.xml");
        }
    }
}
