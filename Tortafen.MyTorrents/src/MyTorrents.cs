/*
 * Provides the main torrent screen and its setup entry, joining a torrent engine connection to the
 * on-screen list and to a set of sub-windows. Init reads the settings and the XML configuration
 * file, then connects the engine. Only if that connection succeeds does it load the watch list,
 * icon mappings, RSS channels and window spy; the skin loads either way. Each engine
 * TorrentsUpdated event recomputes summary skin properties through DisplayTorrents, while
 * OnPageLoad rebuilds the list of active torrents. Buttons create and register each sub-window the
 * first time it is needed and then activate it, and the list's select action and context menu act
 * on single torrents by hash.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MediaPortal.Configuration;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using MediaPortal.Player;
using Tortafen.RSSReader;
using Tortafen.TorrentSearch;
using Tortafen.UTorrentEngine;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// One object serves both as the setup entry through ISetupForm and as the window itself, so
    /// the id from GetWindowId and GetID must stay equal.
    /// </summary>
    public class MyTorrents:GUIWindow,ISetupForm
    {
        #region Skin Controls
        /// <summary>
        /// Each attribute binds the field to the skin control with that id when the skin loads; a
        /// field stays null if the skin has no such control.
        /// </summary>
        [SkinControlAttribute(  2)] protected GUIButtonControl button_ActiveTorrents = null;
        [SkinControlAttribute(  3)] protected GUIButtonControl button_AllTorrents = null;
        [SkinControlAttribute(  4)] protected GUIButtonControl button_SearchTorrents = null;
        [SkinControlAttribute(  5)] protected GUIButtonControl button_WatchList = null;
        [SkinControlAttribute(  6)] protected GUIButtonControl button_RSS = null;
        [SkinControlAttribute(  7)] protected GUIButtonControl button_Log = null;

        /// <summary>
        /// Real items carry their UTorrent in AlbumInfoTag, and the placeholder item has no tag;
        /// the context menu and select handler use this to tell the two apart.
        /// </summary>
        [SkinControlAttribute(  8)] protected GUIListControl   torrentList = null;
        [SkinControlAttribute(101)] protected GUILabelControl  lbl_dlspeed = null;
        [SkinControlAttribute(102)] protected GUILabelControl  lbl_upspeed = null;
        [SkinControlAttribute(103)] protected GUILabelControl  lbl_cnt_ld = null;
        [SkinControlAttribute(104)] protected GUILabelControl  lbl_cnt_sd = null;
        [SkinControlAttribute(105)] protected GUILabelControl  lbl_prgs = null;


        #endregion

        #region Private Members


        /// <summary>
        /// Created only after a successful connection, and passed by ref to the watch list view.
        /// </summary>
        TorrentWatchlist _torrentWatchlist;
        WindowSpy _windowSpy;
        RSSUpdater _rssUpdater;

        /// <summary>
        /// Set once in Init and then handed to each loader in turn.
        /// </summary>
        ConfigData _config;

        /// <summary>
        /// These references are refreshed from the window manager on every click, so they only
        /// cache the last lookup.
        /// </summary>
        Window_ActiveTorrentList _activeTorrentList;
        Window_TorrentList _TorrentList;
        View_TorrentSearch _TorrentSearch;
        View_TorrentRSS _TorrentRss;
        View_TorrentWatchList _TorrentWatchList;
        View_TorrentLog _TorrentLog;

        #endregion

        #region ISetupForm

        /// <summary>
        /// The as cast yields null when the setting is missing or is not a string.
        /// </summary>
        public string PluginName()
        {
            return Configuration.Instance().Settings["Torrent.PluginName"] as string;
        }

        public string Description()
        {
            return "MyTorrents Plugin";
        }

        public string Author()
        {
            return "Tortafen";
        }

        /// <summary>
        /// The configuration is passed by ref to the settings form, and Save runs only when the
        /// form closes with OK.
        /// </summary>
        public void ShowPlugin()
        {
            Configuration configuration = Configuration.Instance();
            SettingsForm setup = new SettingsForm(ref configuration);
            if (setup.ShowDialog() == DialogResult.OK)
            {
                configuration.Save();
            }
        }

        public bool CanEnable()
        {
            return true;
        }

        /// <summary>
        /// Must match GetID below, or the home entry would point at a different window id.
        /// </summary>
        public int GetWindowId()
        {
            return 5678;
        }

        public bool DefaultEnabled()
        {
            return true;
        }

        public bool HasSetup()
        {
            return true;
        }

        /// <summary>
        /// Returning true asks for a home entry; its text comes from the same setting as
        /// PluginName, and the button images are left empty.
        /// </summary>
        public bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus, out string strPictureImage)
        {
            strButtonText = Configuration.Instance().Settings["Torrent.PluginName"] as string;
            strButtonImage = string.Empty;
            strButtonImageFocus = string.Empty;
            strPictureImage = "hover_mytorrents.png";
            return true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The empty setter keeps the id fixed at the value GetWindowId reports.
        /// </summary>
        public override int GetID
        {
            get { return 5678; }
            set { }
        } 
        #endregion

        #region Init

        /// <summary>
        /// Registers the path of MyTorrents.xml under TorrentSearch.Config before reading it back,
        /// since the Load call below finds the file through that setting. The backend setting must
        /// be present because ToLower is called on it. A value that is neither azureus nor
        /// utorrent, in any case, leaves Backend at its default. Convert.ToBoolean returns false
        /// for a missing notifications setting.
        /// </summary>
        ConfigData LoadConfiguration()
        {
            ConfigData configData = new ConfigData();

            Configuration config = Configuration.Instance();
            config.Settings.Add("TorrentSearch.Config", Config.GetFile(Config.Dir.Config, "MyTorrents.xml"));

            configData.Server   = config.Settings["uTorrent.Server.IP"  ] as string;
            configData.Port     = config.Settings["uTorrent.Server.Port"] as string;
            configData.User     = config.Settings["uTorrent.Username"    ] as string;
            configData.Password = config.Settings["uTorrent.Password"    ] as string;
            
            string backend = config.Settings["uTorrent.Backend"] as string;
            if (backend.ToLower() == "azureus") configData.Backend = Backend.Azureus;
            if (backend.ToLower() == "utorrent") configData.Backend = Backend.uTorrent;
            configData.Notifiy = Convert.ToBoolean(config.Settings["Torrent.Notifications"]);

            // XmlDocument.Load throws if the file cannot be read or parsed, and nothing here
            // catches it, so Init would fail before any connection is tried.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(Configuration.Instance().Settings["TorrentSearch.Config"] as string);
            configData.MyTorrentsConfiguration = xmlDoc;

            Log.Instance().Print("Configuration loaded");
            return configData;
        }

        // function that sets up the connections
        bool EstablishConnection(ConfigData configData)
        {
            // The port string goes through Convert.ToInt32, so a null port becomes 0 and a
            // non-numeric one throws FormatException.
            bool returnValue = TorrentEngine.Initialize(configData.Server, 
                                                        Convert.ToInt32(configData.Port),
                                                        configData.User,
                                                        configData.Password,
                                                        configData.Backend);

            // The update handler is attached whether or not Initialize succeeded, so summary
            // properties follow any later updates from the engine.
            TorrentEngine.Instance().TorrentsUpdated += new TorrentsUpdated(_TorrentsUpdated);

            return returnValue;
        }


        // function that sets up window spy
        bool InitWindowSpy()
        {
            // Always reports true; Init ignores the result.
            _windowSpy = new WindowSpy();
            _windowSpy.Start();
            return true;
        }


        // function that sets up watch list
        bool LoadTorrentWatch()
        {
            // Returns whatever Load reports, though Init does not check it.
            _torrentWatchlist = new TorrentWatchlist();
            return _torrentWatchlist.Load();
        }

        // function that loads configuration from xml
        bool LoadIconMappings(ConfigData configData)
        {
            // Reads every config/iconmapping/map entry and skips any that lacks a key or an icon
            // child. The finished mapping is stored in the shared Settings under
            // MyTorrents.GlobalIconMapping so other windows can reach it. This method also starts
            // the RSS updater, which therefore runs only when the connection succeeded.
            XmlDocument xmlDoc = configData.MyTorrentsConfiguration;

            IconMapping iconMapping = new IconMapping();

            foreach (XmlNode node in xmlDoc.SelectNodes("config/iconmapping/map"))
            {
                XmlNode key = node.SelectSingleNode("key");
                XmlNode icon = node.SelectSingleNode("icon");

                if (key != null && icon != null)
                {
                    iconMapping.Add(key.InnerText, icon.InnerText);
                }
            }

            Configuration.Instance().Settings.Add("MyTorrents.GlobalIconMapping", iconMapping);
            Log.Instance().Print("Loaded Icon Mappings");

            _rssUpdater = new RSSUpdater();
            _rssUpdater.Start(300000);

            return true;
        }

        /// <summary>
        /// A feed with two or more url children becomes one combined channel that needs both a
        /// title and a description; without them the feed is skipped and no channel is added.
        /// Otherwise a single url is read, and a transform element adds a case-insensitive origin
        /// pattern plus a basedownload value. Channels are appended to the shared manager rather
        /// than replacing it.
        /// </summary>
        bool LoadRssChannels(ConfigData configData)
        {
            XmlDocument xmlDoc = configData.MyTorrentsConfiguration;
            RSSChannelManager rssManager = RSSChannelManager.Instance();

            foreach (XmlNode node in xmlDoc.SelectNodes("config/rss/feed"))
            {
                XmlNodeList channelList = node.SelectNodes("url");

                IRSSChannel channel = null;

                if (channelList.Count >= 2)            // combined rss channel
                {
                    
                    XmlNode title = node.SelectSingleNode("title");
                    XmlNode description = node.SelectSingleNode("description");
                    if (title == null || description == null) continue;

                    RSSCombined combined = new RSSCombined(title.InnerText, description.InnerText);

                    foreach (XmlNode urls in node.SelectNodes("url"))
                    {
                        RSSChannel c = new RSSChannel(urls.InnerText);
                        combined.Channels.Add(c);
                    }

                    channel = combined;
                }
                else                // simple rss channel
                {
                    // This branch expects a url child, and with a transform it also expects
                    // transform/origin and transform/basedownload, because InnerText is read from
                    // each without a null check.
                    if (node.SelectSingleNode("transform") != null)
                    {
                        XmlNode url = node.SelectSingleNode("url");

                        XmlNode origin = node.SelectSingleNode("transform/origin");
                        XmlNode basedownload = node.SelectSingleNode("transform/basedownload");
                        channel = new RSSChannel(url.InnerText, new Regex(origin.InnerText, RegexOptions.IgnoreCase), basedownload.InnerText);
                    }
                    else
                    {
                        XmlNode url = node.SelectSingleNode("url");
                        channel = new RSSChannel(url.InnerText);
                    }
                }

                // expires is a count of seconds, with five minutes used when it is absent; for
                // example, 600 gives TimeSpan(0, 0, 600), which is ten minutes.
                XmlNode expires = node.SelectSingleNode("expires");
                if (expires == null)
                {
                    channel.ExpireTime = new TimeSpan(0, 5, 0);
                }
                else
                {
                    channel.ExpireTime = new TimeSpan(0, 0, Convert.ToInt32(expires.InnerText));
                }

                rssManager.Channels.Add(channel);

            }

            Log.Instance().Print("Started RssChanel");
            return true;
        }

        #endregion


        #region UI Methods

        // function that displays a list of torrents
        void DisplayTorrents(List<Torrent> TorrentsAll, List<Torrent> TorrentsActive)
        {
            long downloadSpeed = 0;
            long uploadSpeed = 0;
            long seedingCount = 0;
            double progress = 0.0;
            int downloadingCount = 0;

            foreach (Torrent t in TorrentsAll)
            {
                if (t.Started())
                {
                    downloadSpeed += t.DownloadSpeed;
                    uploadSpeed += t.UploadSpeed;
                    if (t.Progress >= 100) seedingCount++;
                }

                if (t.Progress < 100)
                {
                    progress += t.Progress;
                    downloadingCount++;
                }
            }
   
            GUIPropertyManager.SetProperty("#MyTorrents.CombinedDownloadSpeed", UnitConvert.TransferSpeedToString(downloadSpeed));
            GUIPropertyManager.SetProperty("#MyTorrents.CombinedUploadSpeed", UnitConvert.TransferSpeedToString(uploadSpeed));
            // Downloads equal active torrents minus seeders, and Ready equals all torrents minus
            // active ones, so both depend on how the engine fills its two lists.
            GUIPropertyManager.SetProperty("#MyTorrents.Downloads.Count", string.Format("{0}", TorrentsActive.Count - seedingCount));
            GUIPropertyManager.SetProperty("#MyTorrents.Uploads.Count", string.Format("{0}", seedingCount));
            GUIPropertyManager.SetProperty("#MyTorrents.Ready.Count", string.Format("{0}", TorrentsAll.Count - TorrentsActive.Count));
            GUIPropertyManager.SetProperty("#MyTorrents.Unfinished.Count", string.Format("{0}", downloadingCount));
            // Guarding against zero gives 0.00 when every torrent is finished, instead of dividing
            // by zero.
            GUIPropertyManager.SetProperty("#MyTorrents.AverageProgressOfUnfinished", string.Format("{0:F2}", downloadingCount > 0 ? progress / downloadingCount : 0.0));
        }

        void DownloadingTorrents(List<Torrent> TorrentsAll, List<Torrent> TorrentsActive)
        {
            foreach (Torrent t in TorrentsAll)
            {
                if (t.Started())
                {
                    if (t.Progress < 100)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reads both lists from the engine at event time and passes them on, so the properties
        /// reflect the engine's current state.
        /// </summary>
        private void _TorrentsUpdated()
        {
            DisplayTorrents(TorrentEngine.Instance().TorrentsAll, 
                            TorrentEngine.Instance().TorrentsActive);
        }

        // function that opens dialog box with error messages
        void DisplayError(string ErrorHeading, string ErrorMessage)
        {
            // The notify dialog is a shared window, so Reset clears earlier content before the new
            // heading and text are set; DoModal waits until it closes.
            GUIDialogNotify dlg = (GUIDialogNotify)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_NOTIFY);
            dlg.Reset();

            dlg.SetHeading(ErrorHeading);

            dlg.SetText(ErrorMessage);
            dlg.DoModal(GUIWindowManager.ActiveWindow);
        }

        // function that locks all buttons
        void LockButtons()
        {
            // Only button_WatchList is checked, so the guard assumes the skin supplies either all
            // of these buttons or none.
            if (button_WatchList == null) return;
            button_ActiveTorrents.Disabled = true;
            button_AllTorrents.Disabled = true;
            button_SearchTorrents.Disabled = true;
            button_Log.Disabled = true;
            button_RSS.Disabled = true;
            button_SearchTorrents.Disabled = true;
            button_WatchList.Disabled = true;
        }

        // function that unlocks all buttons
        void UnlockButtons()
        {
            if (button_WatchList == null) return;
            button_ActiveTorrents.Disabled = false;
            button_AllTorrents.Disabled = false;
            button_SearchTorrents.Disabled = false;
            button_Log.Disabled = false;
            button_RSS.Disabled = false;
            button_SearchTorrents.Disabled = false;
            button_WatchList.Disabled = false;
        }

        // function that hides all labels
        void HideLabels()
        {
            // Only lbl_cnt_ld is checked, so all five labels are assumed to exist together.
            if (lbl_cnt_ld == null) return;
            lbl_cnt_ld.Visible = false;
            lbl_cnt_sd.Visible = false;
            lbl_dlspeed.Visible = false;
            lbl_prgs.Visible = false;
            lbl_upspeed.Visible = false;
        }

        // function that shows all labels
        void ShowLabels()
        {
            if (lbl_cnt_ld == null) return;
            lbl_cnt_ld.Visible = true;
            lbl_cnt_sd.Visible = true;
            lbl_dlspeed.Visible = true;
            lbl_prgs.Visible = true;
            lbl_upspeed.Visible = true;
        }

        /// <summary>
        /// Keeps the selected index, clears the list, rebuilds it from the engine session's active
        /// torrents and then restores the index, so the cursor keeps its place across refreshes. A
        /// failure while clearing is logged and the rebuild still goes ahead.
        /// </summary>
        void UpdateTorrentList(bool timed)
        {
            int lstItemIndex = 0;

            try
            {
                lstItemIndex = torrentList.SelectedListItemIndex;

                torrentList.Clear();
            }
            catch (Exception ex)
            {
                Log.Instance().Print("Torrent List clearing failed");
                Log.Instance().Print(ex);
            }

            GUIListItem pItem;
            foreach (UTorrent u in TorrentEngine.Instance().TorrentSession.TorrentsActive)
            {
                // Shows the name and progress to two decimals, for example "name (42.50%)".
                pItem = new GUIListItem(string.Format("{0} ({1:F2}%)", u.Name, u.Progress));
                pItem.AlbumInfoTag = u;
                torrentList.Add(pItem);
            }


            // With no active torrents a tagless "No torrents." item is added, so #MyTorrents.Count
            // then reads 1, not 0.
            if (torrentList.ListItems.Count == 0)
            {
                pItem = new GUIListItem();
                pItem.Label = "No torrents.";
                torrentList.Add(pItem);
            }

            GUIPropertyManager.SetProperty("#MyTorrents.Count", string.Format("{0}", torrentList.ListItems.Count));
            torrentList.SelectedListItemIndex = lstItemIndex;

            Log.Instance().Print("Torrent List loaded");
        }

        #endregion

        #region GUIWindow
        /// <summary>
        /// Configuration must load first because the connection uses it, and the other loaders run
        /// only after a successful connection. base.Init and the skin load always run, so the
        /// window opens even offline and OnPageLoad reports the error there.
        /// </summary>
        public override bool Init()
        {
            _config = LoadConfiguration();

            if (EstablishConnection(_config))
            {
                Log.Instance().Print("connection established");

                LoadTorrentWatch();
                LoadIconMappings(_config);
                LoadRssChannels(_config);
                InitWindowSpy();
            }
            else
            {
                Log.Instance().Print("connection is not established");
            }

            base.Init();
            return Load(Path.Combine(GUIGraphicsContext.Skin, "MP-MyTorrents.xml"));
        }

        public override void DeInit()
        {

        }

        // currently, it updates the contents of the active torrent list
        protected override void OnPageLoad()
        {
            // When the engine is not connected, the buttons are locked and the labels hidden
            // before the error dialog shows, so the screen stays inert behind it.
            if (!TorrentEngine.Instance().IsConnected)
            {
                LockButtons();
                HideLabels();
                Log.Instance().Print("IsConnected = false");

                DisplayError("Unable to connect", "Connection error. Torrent functionality disabled.");
            }

            UpdateTorrentList(false);

            base.OnPageLoad();

            // load search query from _loadParameter here
            if (_loadParameter != null)
            {
                _TorrentSearch = (View_TorrentSearch)GUIWindowManager.GetWindow((int)Window.WINDOW_MYTORRENTS_SEARCH);

                if (_TorrentSearch == null)
                {
                    _TorrentSearch = new View_TorrentSearch();
                    GUIWindow tmp = _TorrentSearch;

                    tmp.Init();
                    tmp.Restore();
                    tmp.LoadSkin();

                    GUIWindowManager.Add(ref tmp);
                }

                GUIWindowManager.ActivateWindow((int)Window.WINDOW_MYTORRENTS_SEARCH, _loadParameter);
            }
        }

        // context menu of a torrent
        // available functions: stop, start, pause, resume, remove
        protected override void OnShowContextMenu()
        {
            // The placeholder item has no UTorrent tag, so the menu is skipped for it; the torrent
            // is looked up again by hash to act on the engine's own object.
            UTorrent u = torrentList.SelectedListItem.AlbumInfoTag as UTorrent;
            if (u == null) return;
            Torrent t = TorrentEngine.Instance().TorrentByHash(u.Hash);

            GUIDialogMenu dlg = (GUIDialogMenu)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_MENU);
            if (dlg == null) return;
            dlg.Reset();
            dlg.SetHeading("Torrent details menu");
            // The menu offers either Stop or Start and either Resume or Pause depending on current
            // state, and the switch below matches these exact label strings.
            if (t.Started())
                dlg.Add("Stop");
            else
                dlg.Add("Start");

            if (t.Paused())
                dlg.Add("Resume");
            else
                dlg.Add("Pause");

            dlg.Add("Remove");

            dlg.DoModal(GUIWindowManager.ActiveWindow);

            switch (dlg.SelectedLabelText)
            {
                case "Start": t.Start(); break;
                case "Stop": t.Stop(); break;
                case "Resume": t.Resume(); break;
                case "Pause": t.Pause(); break;
                case "Remove":
                         
                    // The answer sets the flag passed to Remove: yes passes true, while no or
                    // dismissing the dialog passes false, and the torrent is removed either way.
                    GUIDialogYesNo dlg2 = (GUIDialogYesNo)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_YES_NO);
                    dlg2.Reset();
                    dlg2.SetHeading("Remove also files?");
                    dlg2.SetLine(1, "Files are removed permanently.");
                    dlg2.SetLine(2, "Cannot be undone.");
                    dlg2.SetDefaultToYes(false);
                    dlg2.DoModal(GUIWindowManager.ActiveWindow);
                    if (dlg2.IsConfirmed)
                        t.Remove(true);
                    else
                        t.Remove(false);
                    break;
                default: break;
            }
        }

        // event handler for clicked buttons
        protected override void OnClicked(int controlId, GUIControl control, MediaPortal.GUI.Library.Action.ActionType actionType)
        {
            // While disconnected, only the base handling runs, so no sub-window can be opened.
            if (!TorrentEngine.Instance().IsConnected)
            {
                base.OnClicked(controlId, control, actionType);
                return;
            }

            // Each button follows the same order: look the window up by id, and if missing create
            // it, run Init, Restore and LoadSkin, then register it before activating. Activating
            // an id that was never registered would find no window.
            if (control == button_ActiveTorrents)
            {
                _activeTorrentList = (Window_ActiveTorrentList)GUIWindowManager.GetWindow((int)Window.WINDOW_MYTORRENTS_ACTIVETORRENTS);

                if (_activeTorrentList == null)
                {
                    _activeTorrentList = new Window_ActiveTorrentList();

                    GUIWindow tmp = _activeTorrentList;

                    tmp.Init();
                    tmp.Restore();
                    tmp.LoadSkin();

                    GUIWindowManager.Add(ref tmp);
                }

                GUIWindowManager.ActivateWindow((int)Window.WINDOW_MYTORRENTS_ACTIVETORRENTS);
            }

            if (control == button_AllTorrents)
            {
                _TorrentList = (Window_TorrentList)GUIWindowManager.GetWindow((int)Window.WINDOW_MYTORRENTS_ALLTORRENTS);

                if (_TorrentList == null)
                {
                    _TorrentList = new Window_TorrentList();

                    GUIWindow tmp = _TorrentList;

                    tmp.Init();
                    tmp.Restore();
                    tmp.LoadSkin();

                    GUIWindowManager.Add(ref tmp);
                }

                GUIWindowManager.ActivateWindow((int)Window.WINDOW_MYTORRENTS_ALLTORRENTS);
            }

            if (control == button_SearchTorrents)
            {
                _TorrentSearch = (View_TorrentSearch)GUIWindowManager.GetWindow((int)Window.WINDOW_MYTORRENTS_SEARCH);

                if (_TorrentSearch == null)
                {
                    _TorrentSearch = new View_TorrentSearch();
                    GUIWindow tmp = _TorrentSearch;

                    tmp.Init();
                    tmp.Restore();
                    tmp.LoadSkin();

                    GUIWindowManager.Add(ref tmp);
                }

                GUIWindowManager.ActivateWindow((int)Window.WINDOW_MYTORRENTS_SEARCH);
            }

            if (control == button_WatchList)
            {
                _TorrentWatchList = (View_TorrentWatchList)GUIWindowManager.GetWindow((int)Window.WINDOW_MYTORRENTS_WATCHLIST);

                if (_TorrentWatchList == null)
                {
                    // The view gets the shared watch list by ref, so it works on the same object
                    // Init loaded.
                    _TorrentWatchList = new View_TorrentWatchList(ref _torrentWatchlist);

                    GUIWindow tmp = _TorrentWatchList;

                    tmp.Init();
                    tmp.Restore();
                    tmp.LoadSkin();

                    GUIWindowManager.Add(ref tmp);
                }

                GUIWindowManager.ActivateWindow((int)Window.WINDOW_MYTORRENTS_WATCHLIST);
            }

            if (control == button_RSS)
            {
                _TorrentRss = (View_TorrentRSS)GUIWindowManager.GetWindow((int)Window.WINDOW_MYTORRENTS_RSS);

                if (_TorrentRss == null)
                {
                    _TorrentRss = new View_TorrentRSS();

                    GUIWindow tmp = _TorrentRss;

                    tmp.Init();
                    tmp.Restore();
                    tmp.LoadSkin();

                    GUIWindowManager.Add(ref tmp);
                }

                GUIWindowManager.ActivateWindow((int)Window.WINDOW_MYTORRENTS_RSS);
            }

            if (control == button_Log)
            {
                _TorrentLog = (View_TorrentLog)GUIWindowManager.GetWindow((int)Window.WINDOW_MYTORRENTS_LOG);

                if (_TorrentLog == null)
                {
                    _TorrentLog = new View_TorrentLog();
                    GUIWindow tmp = _TorrentLog;

                    tmp.Init();
                    tmp.Restore();
                    tmp.LoadSkin();

                    GUIWindowManager.Add(ref tmp);
                }

                GUIWindowManager.ActivateWindow((int)Window.WINDOW_MYTORRENTS_LOG);
            }

            if (control == torrentList)
            {
                if (actionType == MediaPortal.GUI.Library.Action.ActionType.ACTION_SELECT_ITEM)
                {
                    // Selecting the placeholder returns here, which also skips base.OnClicked.
                    if (torrentList.SelectedListItem.AlbumInfoTag as UTorrent == null) return;

                    GUIWindow torrentDetails = GUIWindowManager.GetWindow((int)Window.WINDOW_MYTORRENTS_DETAILS);
                    if (torrentDetails == null)
                    {
                        torrentDetails = new View_TorrentDetails();
                        torrentDetails.Init();
                        torrentDetails.Restore();
                        torrentDetails.LoadSkin();

                        GUIWindowManager.Add(ref torrentDetails);
                    }

                    (torrentDetails as View_TorrentDetails).TorrentHash = (torrentList.SelectedListItem.AlbumInfoTag as UTorrent).Hash;

                    GUIWindowManager.ActivateWindow((int)Window.WINDOW_MYTORRENTS_DETAILS);
                }
            }

			
            // Reached by every path except the disconnected return and the placeholder return, so
            // default control handling still runs after a button's window is activated.
            base.OnClicked(controlId, control, actionType);
        }
        #endregion

    }

}
