using System;
using System.Diagnostics;
using System.IO;
using TorrentServers;
using Xunit;

// The plug-in's parts are singletons and the stand-in servers use fixed ports: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyTorrents.Tests
{
    /// <summary>
    /// The stand-in servers on their default ports, fresh from their data folder for each test.
    /// </summary>
    public abstract class StandIns : IDisposable
    {
        protected static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        private Servers _servers = Servers.Start(Path.Combine(Folder, "data"), 8091, 8092, 8093);
        private bool _stopped;

        public void Dispose()
        {
            StopServers();
        }

        protected void StopServers()
        {
            if (!_stopped) _servers.Stop();
            _stopped = true;
        }

        /// <summary>
        /// Runs a program of the test folder under mono and returns what it printed.
        /// </summary>
        protected static string Run(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", program + " " + arguments);
            start.WorkingDirectory = Folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Replace("\r\n", "\n");
            }
        }
    }
}
