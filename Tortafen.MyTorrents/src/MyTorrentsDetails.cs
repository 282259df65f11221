/*
 * Builds the file list and detail properties for one torrent, and runs the per-file menu that
 * changes priority, plays a finished file or streams it. GetTorrentDetails stores the torrent's
 * hash in SelectedHash. TorrentDetailsOnClick relies on that hash to look up the torrent and to
 * address the priority calls, so details must be loaded before a file is clicked. Both play paths
 * re-attach the playback handlers, which turn off full-screen video mode when playback ends or
 * stops. ProgressUpdater is separate: it advances the shared progress dialog on a timer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using System.IO;
using MediaPortal.Configuration;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using MediaPortal.Player;
using MediaPortal.Util;

using Tortafen.UTorrentEngine;
using Tortafen.TorrentSearch;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Keeps the hash of the torrent whose files are shown, between listing them and acting on one
    /// of them.
    /// </summary>
    public class TorrentDetailsView
    {
        /// <summary>
        /// Empty until GetTorrentDetails runs; read by TorrentDetailsOnClick for the torrent lookup
        /// and for every priority call.
        /// </summary>
        public String SelectedHash = "";

        public TorrentDetailsView()
        {
        }

        /// <summary>
        /// Makes one list item per file reported by the session for this hash, then publishes
        /// torrent-wide values as skin properties under #MyTorrents.Details.
        /// </summary>
        public List<GUIListItem> GetTorrentDetails(UTorrent utorrent)
        {
            List<GUIListItem> list = new List<GUIListItem>();
            // Stored first so that later menu actions refer to the same torrent as the list being
            // built.
            SelectedHash = utorrent.Hash;

            Torrent selected = TorrentEngine.Instance().TorrentByHash(utorrent.Hash);
            
            List<UTorrentFile> files = TorrentEngine.Instance().TorrentSession.GetFiles(utorrent.Hash);
            foreach (UTorrentFile file in files)
            {
                GUIListItem item = new GUIListItem();
                item.Label = file.Filename;
                item.IconImage = System.IO.Path.Combine(GUIGraphicsContext.Skin, @"Media\icon_empty_focus1.png");
                // The file object is kept on the item itself, so the item carries everything the
                // file menu needs.
                item.AlbumInfoTag = file;
                list.Add(item);
                // Shows the size and the percent done. For example, 512 MB downloaded of 1024 MB
                // gives "1 GB (50.00%)"-style text with 50.00. A file of no bytes is complete.
                item.Label2 = string.Format("{0} ({1:F2}%)", UnitConvert.SizeToString(file.Filesize), file.Filesize == 0 ? 100 : ((double)file.Downloaded / file.Filesize * 100));

            }

            // Properties
            GUIPropertyManager.SetProperty("#MyTorrents.Details.Name", selected.Name);
            GUIPropertyManager.SetProperty("#MyTorrents.Details.Progress", string.Format("{0:F2}", selected.Progress));
            // The engine's ratio is scaled by 0.001, so a raw value of 1500 shows as "1.50".
            GUIPropertyManager.SetProperty("#MyTorrents.Details.Ratio", string.Format("{0:F2}",((float)selected.Ratio * 0.001)));
            // The f-prefixed values are already strings and are published unchanged.
            GUIPropertyManager.SetProperty("#MyTorrents.Details.ETA", selected.fETA);
            GUIPropertyManager.SetProperty("#MyTorrents.Details.UploadSpeed", selected.fUploadSpeed);
            GUIPropertyManager.SetProperty("#MyTorrents.Details.DownloadSpeed", selected.fDownloadSpeed);
            GUIPropertyManager.SetProperty("#MyTorrents.Details.Peers", selected.fPeers);
            GUIPropertyManager.SetProperty("#MyTorrents.Details.Seeds", selected.fSeeds);
            GUIPropertyManager.SetProperty("#MyTorrents.Details.Size", selected.fSize);

            return list;
        }

        /// <summary>
        /// Shows a menu built from the file's state, waits for a choice, and acts on the chosen
        /// label. FileIndex is the file's position, passed to the priority calls and put into the
        /// stream URL.
        /// </summary>
        public void TorrentDetailsOnClick(UTorrentFile file, int FileIndex)
        {
            Torrent selected = TorrentEngine.Instance().TorrentByHash(SelectedHash);
            // Menu with actions
            GUIDialogMenu dlg = (GUIDialogMenu)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_MENU);
            // If the menu window cannot be obtained, nothing is shown and nothing changes.
            if (dlg == null) return;

            dlg.Reset();
            dlg.SetHeading("File menu");

            // Each priority option is left out when the file already has that priority, so three
            // of the four are offered.
            if (file.Priority != (int)UFilePriority.High)
            {
                dlg.Add("Set High Priority");
            }
            if (file.Priority != (int)UFilePriority.Normal)
            {
                dlg.Add("Set Normal Priority");
            }
            if (file.Priority != (int)UFilePriority.Low)
            {
                dlg.Add("Set Low Priority");   
            }
            if (file.Priority != (int)UFilePriority.DoNotDownload)
            {
                dlg.Add("Do Not Download");   
            }

            // Play is offered only when a save path is known, Downloaded equals Filesize, and the
            // extension is a known video or audio type.
            if (selected.uTorrent.TorrentSavePath != null && file.Downloaded == file.Filesize)
            {
                if (ValidateExtension(file.Filename))
                {
                    dlg.Add("Play File");
                }
            }
            // Stream is offered whenever the torrent has a stream id, whatever the progress or
            // extension.
            if (selected.uTorrent.StreamID != null)
            {
                dlg.Add("Stream File");
            }
            
            dlg.DoModal(GUIWindowManager.ActiveWindow);
            // The dispatch compares label text, so each case string must match its Add string
            // exactly. A cancelled menu falls to default and does nothing.
            switch(dlg.SelectedLabelText)
            {
                case "Set High Priority":
                    file.SetHighPriority(this.SelectedHash, FileIndex);
                    break;
                case "Set Normal Priority":
                    file.SetNormalPriority(this.SelectedHash, FileIndex);
                    break;
                case "Set Low Priority":
                    file.SetLowPriority(this.SelectedHash, FileIndex);
                    break;
                case "Do Not Download":
                    file.SetDoNotDownload(this.SelectedHash, FileIndex);
                    break;
                case "Play File":
                    // Removing before adding leaves exactly one subscription of each handler,
                    // however many times a file is played. Delegates for the same method on the
                    // same instance compare equal.
                    g_Player.PlayBackEnded -= new g_Player.EndedHandler(OnPlayBackEnded);
                    g_Player.PlayBackStopped -= new g_Player.StoppedHandler(OnPlayBackStopped);
                    g_Player.PlayBackEnded += new  g_Player.EndedHandler(OnPlayBackEnded);
                    g_Player.PlayBackStopped += new g_Player.StoppedHandler(OnPlayBackStopped);
                    g_Player.Play(System.IO.Path.Combine(selected.uTorrent.TorrentSavePath, file.Filename));
                    // Only video extensions switch to the full-screen window; audio keeps the
                    // current window.
                    if (MediaPortal.Util.Utils.VideoExtensions.Contains(GetExtension(file.Filename)))
                    {
                        g_Player.ShowFullScreenWindow();
                    }
                    break;
                case "Stream File":
                    string WebUI = (TorrentEngine.Instance().TorrentSession as UTorrentClient).FullUrlWithAuth;  

                    // The URL is the authenticated web UI address followed by proxy?sid=<stream
                    // id>&file=<index>. For the third file the query ends in file=2.
                    string FullFileURI = string.Format("{0}proxy?sid={1}&file={2}", WebUI, selected.uTorrent.StreamID, FileIndex);

                    g_Player.PlayBackEnded -= new g_Player.EndedHandler(OnPlayBackEnded);
                    g_Player.PlayBackStopped -= new g_Player.StoppedHandler(OnPlayBackStopped);
                    g_Player.PlayBackEnded += new g_Player.EndedHandler(OnPlayBackEnded);
                    g_Player.PlayBackStopped += new g_Player.StoppedHandler(OnPlayBackStopped);
                    if (MediaPortal.Util.Utils.VideoExtensions.Contains(GetExtension(file.Filename)))
                    {
                        
                        g_Player.PlayVideoStream(FullFileURI, file.Filename);
                        g_Player.ShowFullScreenWindow();
                        g_Player.FullScreen = true;
                    }
                    // An extension in neither list starts nothing, although the handlers are still
                    // attached.
                    if (MediaPortal.Util.Utils.AudioExtensions.Contains(GetExtension(file.Filename)))
                    {

                        g_Player.PlayAudioStream(FullFileURI);
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The context menu opens the same menu as a click.
        /// </summary>
        public void TorrentDetailsContextMenu(UTorrentFile file, int FileIndex)
        {
            TorrentDetailsOnClick(file, FileIndex);
        }

        /// <summary>
        /// True when the extension, dot included, is in the video list or the audio list.
        /// </summary>
        public bool ValidateExtension(string filename)
        {
            string ext = GetExtension(filename);
            bool video = MediaPortal.Util.Utils.VideoExtensions.Contains(ext);
            bool audio = MediaPortal.Util.Utils.AudioExtensions.Contains(ext);
            return video || audio;
        }

        /// <summary>
        /// Returns the text from the last dot on, so "a.b.mp4" gives ".mp4" and a name ending in a
        /// dot gives ".". A name with no dot gives an empty string.
        /// </summary>
        public string GetExtension(string filename)
        {
            int i = filename.LastIndexOf('.');
            if (i < 0) return string.Empty;
            return filename.Substring(i);
        }

        public void OnPlayBackEnded(g_Player.MediaType type, string filename)
        {
            // Both playback callbacks leave full-screen video mode so the GUI returns from the
            // video window.
            if (GUIGraphicsContext.IsFullScreenVideo) GUIGraphicsContext.IsFullScreenVideo = false;
        }

        public void OnPlayBackStopped(g_Player.MediaType type, int timeMovieStopped, string filename)
        {
            if (GUIGraphicsContext.IsFullScreenVideo) GUIGraphicsContext.IsFullScreenVideo = false;
        }
    }

    /// <summary>
    /// Drives the percentage of the shared progress dialog from a timer instead of from real work.
    /// </summary>
    internal class ProgressUpdater
    {
        private System.Timers.Timer _progressTimer;
        /// <summary>
        /// The number of ticks planned to fill the bar.
        /// </summary>
        private double _steps;

        public ProgressUpdater()
        {
            
        }

        /// <summary>
        /// Each call replaces the timer of the previous call with a new one that advances the
        /// shared progress dialog on every tick, until the bar is full.
        /// </summary>
        public void SetAutoUpdate(double interval, double steps)
        {
            // Disposing the old timer stops it from raising further ticks on behalf of an earlier
            // call.
            if (_progressTimer != null) _progressTimer.Dispose();
            _progressTimer = new System.Timers.Timer();
            _progressTimer.Elapsed += new ElapsedEventHandler(_progressTimer_Elapsed);
            _progressTimer.Interval = interval;
            _progressTimer.Enabled = true;
            _steps = steps;
        }

        private void _progressTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises this on a thread-pool thread. Each tick adds 100/steps,
            // truncated to an integer. With steps 3, each tick adds 33, giving 33, 66 and 99. The
            // fourth tick reaches 132, is shown as 100, and the timer stops.
            GUIDialogProgress progress = (GUIDialogProgress)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_PROGRESS);
            int per = progress.Percentage;
            per += (int)(100 / _steps);
            progress.SetPercentage(per > 100 ? 100 : per);
            // Disposes the timer that fired, which after SetAutoUpdate is the current one.
            if (per >= 100) ((System.Timers.Timer)sender).Dispose();
            progress.ShowProgressBar(true);
            progress.Progress();
        }
    }
}
