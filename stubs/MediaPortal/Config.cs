// Stand-in for MediaPortal: the host's folders.
using System.Collections.Generic;
using System.IO;

namespace MediaPortal.Configuration
{
    public class Config
    {
        public enum Dir
        {
            Config
        }

        private static Dictionary<Dir, string> _folders = new Dictionary<Dir, string> { { Dir.Config, "." } };

        /// <summary>
        /// Path of the file in the folder.
        /// </summary>
        public static string GetFile(Dir directory, string file)
        {
            return Path.Combine(_folders[directory], file);
        }

        internal static void SetFolder(Dir directory, string folder)
        {
            _folders[directory] = folder;
        }
    }
}
