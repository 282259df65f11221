// Stand-in for MediaPortal: the player; it prints what it is asked to play.
using System;
using MediaPortal.GUI.Library;

namespace MediaPortal.Player
{
    public class g_Player
    {
        public enum MediaType
        {
            Video,
            Music
        }

        public delegate void EndedHandler(MediaType type, string filename);
        public delegate void StoppedHandler(MediaType type, int stoptime, string filename);

        public static event EndedHandler PlayBackEnded;
        public static event StoppedHandler PlayBackStopped;

        private static bool _fullScreen;

        public static bool FullScreen
        {
            get { return _fullScreen; }
            set { _fullScreen = value; }
        }

        public static bool Play(string strFile)
        {
            // Prints the file and always returns true, and neither event below is ever raised;
            // MediaPortal's player starts playback and can fail.
            Console.WriteLine("[player] play {0}", strFile);
            return true;
        }

        public static bool PlayVideoStream(string strURL, string streamName)
        {
            Console.WriteLine("[player] video stream {0} ({1})", strURL, streamName);
            return true;
        }

        public static bool PlayAudioStream(string strURL)
        {
            Console.WriteLine("[player] audio stream {0}", strURL);
            return true;
        }

        public static void ShowFullScreenWindow()
        {
            GUIGraphicsContext.IsFullScreenVideo = true;
        }
    }
}
