// Stand-in for MediaPortal: the host's screen state.
namespace MediaPortal.GUI.Library
{
    public static class GUIGraphicsContext
    {
        private static string _skin = "";
        private static bool _isFullScreenVideo;

        /// <summary>
        /// Folder of the skin files.
        /// </summary>
        public static string Skin
        {
            get { return _skin; }
            set { _skin = value; }
        }
        public static bool IsFullScreenVideo
        {
            get { return _isFullScreenVideo; }
            set { _isFullScreenVideo = value; }
        }
    }
}
