// Stand-in: starts the stand-in torrent site, uTorrent WebUI and Azureus servers on 127.0.0.1.
using System;
using System.IO;
using System.Threading;

namespace TorrentServers
{
    static class Program
    {
        /// <summary>
        /// mono TorrentServers.exe [SITE_PORT [UTORRENT_PORT [AZUREUS_PORT]]]
        /// </summary>
        static void Main(string[] args)
        {
            int sitePort = args.Length > 0 ? int.Parse(args[0]) : 8091;
            int utorrentPort = args.Length > 1 ? int.Parse(args[1]) : 8092;
            int azureusPort = args.Length > 2 ? int.Parse(args[2]) : 8093;
            Servers.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), sitePort, utorrentPort, azureusPort);
            Console.WriteLine("Torrent site on http://127.0.0.1:{0}/", sitePort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
