using System.Collections;
using System.IO;
using System.Xml;
using MediaPortal.Configuration;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// The plug-in's settings. The settings of the settings dialog are saved to a plain XML file
    /// in MediaPortal's config folder; the entries the plug-in adds at run time are not.
    /// </summary>
    public class Configuration
    {
        private const string FileName = "MyTorrents_Settings.xml";

        /// <summary>
        /// The settings that the settings dialog edits and Save writes.
        /// </summary>
        public static readonly string[] Keys = { "Torrent.PluginName", "uTorrent.Server.IP", "uTorrent.Server.Port", "uTorrent.Username", "uTorrent.Password", "uTorrent.Backend", "Torrent.Notifications" };

        private static Configuration _instance;

        private Hashtable _settings = new Hashtable();

        /// <summary>
        /// A missing key reads as null.
        /// </summary>
        public Hashtable Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// The saved settings; with no saved file, those of a first start: the uTorrent backend
        /// on this machine.
        /// </summary>
        public static Configuration Instance()
        {
            if (_instance == null)
            {
                Configuration configuration = new Configuration();
                string[] defaults = { "My Torrents", "127.0.0.1", "8092", "admin", "admin", "uTorrent", "True" };
                for (int i = 0; i < Keys.Length; i++)
                {
                    configuration._settings[Keys[i]] = defaults[i];
                }
                string file = Config.GetFile(Config.Dir.Config, FileName);
                if (File.Exists(file))
                {
                    XmlDocument saved = new XmlDocument();
                    saved.Load(file);
                    foreach (XmlElement setting in saved.SelectNodes("settings/setting"))
                    {
                        configuration._settings[setting.GetAttribute("key")] = setting.InnerText;
                    }
                }
                _instance = configuration;
            }
            return _instance;
        }

        public void Save()
        {
            XmlDocument saved = new XmlDocument();
            XmlElement root = saved.CreateElement("settings");
            saved.AppendChild(root);
            foreach (string key in Keys)
            {
                string value = _settings[key] as string;
                if (value == null) continue;
                XmlElement setting = saved.CreateElement("setting");
                setting.SetAttribute("key", key);
                setting.InnerText = value;
                root.AppendChild(setting);
            }
            saved.Save(Config.GetFile(Config.Dir.Config, FileName));
        }
    }
}
