// Stand-in: the set of stand-in servers, each with its state fresh from the data folder.
namespace TorrentServers
{
    public class Servers
    {
        private TrackerSite _site;
        private UTorrentWebUI _utorrent;
        private AzureusServer _azureus;

        public static Servers Start(string dataFolder, int sitePort, int utorrentPort, int azureusPort)
        {
            Servers servers = new Servers();
            servers._site = new TrackerSite(dataFolder, sitePort);
            servers._site.Start();
            servers._utorrent = new UTorrentWebUI(dataFolder, utorrentPort);
            servers._utorrent.Start();
            servers._azureus = new AzureusServer(dataFolder, azureusPort);
            servers._azureus.Start();
            return servers;
        }

        public void Stop()
        {
            _site.Stop();
            _utorrent.Stop();
            _azureus.Stop();
        }
    }
}
