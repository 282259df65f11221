using System;
using System.IO;
using System.Threading;
using MediaPortal;
using MediaPortal.GUI.Library;
using Tortafen.MyTorrents;
using Tortafen.RSSReader;
using Xunit;

namespace MyTorrents.Tests
{
    /// <summary>
    /// The plug-in in the stand-in host, as `mono MediaPortal.exe MyTorrents.dll` runs it, with a
    /// fresh config folder holding the shipped MyTorrents.xml. The plug-in's singletons outlive a
    /// start of the host in one process, so what a start adds to them is taken away first.
    /// </summary>
    public abstract class PluginHost : StandIns
    {
        protected static readonly string ConfigFolder = Path.Combine(Folder, "config");
        protected ISetupForm Plugin;

        /// <summary>
        /// Starts the host on the backend; returns what the start printed.
        /// </summary>
        protected string StartHost(string backend, int port)
        {
            if (Directory.Exists(ConfigFolder)) Directory.Delete(ConfigFolder, true);
            Directory.CreateDirectory(ConfigFolder);
            File.Copy(Path.Combine(Folder, "MyTorrents.xml"), Path.Combine(ConfigFolder, "MyTorrents.xml"));
            File.Copy(Path.Combine(Folder, "MyTorrents_Watchlist.xml"), Path.Combine(ConfigFolder, "MyTorrents_Watchlist.xml"));
            Configuration configuration = Configuration.Instance();
            configuration.Settings["uTorrent.Backend"] = backend;
            configuration.Settings["uTorrent.Server.Port"] = port.ToString();
            return RestartHost();
        }

        /// <summary>
        /// Starts the host again on the same config folder.
        /// </summary>
        protected string RestartHost()
        {
            Configuration.Instance().Settings.Remove("TorrentSearch.Config");
            Configuration.Instance().Settings.Remove("MyTorrents.GlobalIconMapping");
            Log.Instance().Clear();
            RSSChannelManager.Instance().Channels.Clear();
            return Captured("", delegate { Plugin = Host.Start(Path.Combine(Folder, "MyTorrents.dll"), Path.Combine(Folder, "skin"), ConfigFolder); });
        }

        /// <summary>
        /// Host commands and dialog answers, one a line, as standard input; returns what was
        /// printed.
        /// </summary>
        protected string Do(params string[] input)
        {
            return Captured(string.Join("\n", input), delegate
            {
                string command;
                while ((command = Console.ReadLine()) != null)
                {
                    Host.Execute(Plugin, command);
                }
            });
        }

        private static string Captured(string input, System.Action run)
        {
            TextWriter stdout = Console.Out;
            TextReader stdin = Console.In;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            Console.SetIn(new StringReader(input + "\n"));
            try
            {
                run();
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetIn(stdin);
            }
            return printed.ToString().Replace("\r\n", "\n");
        }

        /// <summary>
        /// Waits up to ten seconds for what another thread does.
        /// </summary>
        protected static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(done());
        }

        /// <summary>
        /// The rows of the active window's list as "Label | Label2".
        /// </summary>
        protected static string[] Rows()
        {
            GUIWindow window = GUIWindowManager.GetWindow(GUIWindowManager.ActiveWindow);
            GUIListControl list = (GUIListControl)window.Controls.Find(c => c is GUIListControl);
            return list.ListItems.ConvertAll(i => i.Label + " | " + i.Label2).ToArray();
        }

        /// <summary>
        /// The torrent's status after a refresh, or -1 when the client has it no more.
        /// </summary>
        protected static int Status(string hash)
        {
            TorrentEngine.Instance().UpdateData();
            Torrent torrent = TorrentEngine.Instance().TorrentByHash(hash);
            return torrent == null ? -1 : torrent.uTorrent.Status;
        }
    }
}
