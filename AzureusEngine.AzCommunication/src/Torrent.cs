/*
 * Parses a reply about a single torrent into its name, hash and size, each read once at
 * construction; its objID from the Singleton base is what DownloadManager.AddDownload sends.
 */
using System;
using System.IO;

namespace AzureusEngine.AzCommunication
{
    public class Torrent : Singleton
    {
        private string _hash;
        private double _size;
        private string _name;

        public string Hash
        {
            get
            {
                return _hash;
            }
        }

        public double Size
        {
            get
            {
                // A raw 2097152 reads as 2.0.
                return _size / 1048576; //Convert to MB
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        internal Torrent(Stream stream)
            : base(stream)
        {
            _name = GetStringValue(@"//name");
            _hash = GetStringValue(@"//hash");
            _size = GetDoubleValue(@"//size");
        }
    }
}
