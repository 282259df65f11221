// Stand-in for MediaPortal: the extensions of the media files the player knows.
using System.Collections.Generic;

namespace MediaPortal.Util
{
    public class Utils
    {
        public static List<string> VideoExtensions = new List<string> { ".avi", ".mkv", ".mp4", ".mpg", ".mpeg", ".wmv", ".mov", ".ts", ".m4v", ".divx" };
        public static List<string> AudioExtensions = new List<string> { ".mp3", ".flac", ".ogg", ".wav", ".wma", ".m4a", ".aac" };
    }
}
