// Stand-in: the set of stand-in servers, each with its state fresh from the data folder.
namespace TorrentServers
{
    public class Servers
    {
        private TrackerSite _site;

        public static Servers Start(string dataFolder, int sitePort, int utorrentPort, int azureusPort)
        {
            Servers servers = new Servers();
            servers._site = new TrackerSite(dataFolder, sitePort);
            servers._site.Start();
            return servers;
        }

        public void Stop()
        {
            _site.Stop();
        }
    }
}
