using System.Xml;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// The settings the plug-in starts with, and its MyTorrents.xml.
    /// </summary>
    public class ConfigData
    {
        private string _server;
        /// <summary>
        /// The port is kept as the text entered; nothing here checks that it is a number.
        /// </summary>
        private string _port;
        private string _user;
        private string _password;
        private Backend _backend;
        private bool _notifiy;
        private XmlDocument _myTorrentsConfiguration;

        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }
        public string Port
        {
            get { return _port; }
            set { _port = value; }
        }
        public string User
        {
            get { return _user; }
            set { _user = value; }
        }
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        public Backend Backend
        {
            get { return _backend; }
            set { _backend = value; }
        }
        /// <summary>
        /// Whether downloads are announced in a notify dialog.
        /// </summary>
        public bool Notifiy
        {
            get { return _notifiy; }
            set { _notifiy = value; }
        }
        /// <summary>
        /// The whole MyTorrents.xml document. Nothing in this class reads or checks it, so its
        /// content is whatever the setter was given.
        /// </summary>
        public XmlDocument MyTorrentsConfiguration
        {
            get { return _myTorrentsConfiguration; }
            set { _myTorrentsConfiguration = value; }
        }
    }
}
