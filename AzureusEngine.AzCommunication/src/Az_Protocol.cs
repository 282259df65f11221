/*
 * Drives a session with a remote service by posting small XML REQUEST documents to the address
 * from Credentials and parsing each reply into a Singleton subclass. InitConnection must run
 * first: its getSingleton reply supplies the connection id and the root object id that later
 * requests carry. It then fetches the torrent and download managers. Both managers keep a
 * reference to this instance and build their own requests through CreateRequest, ConnectionID and
 * IDGenerator.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Net;

namespace AzureusEngine.AzCommunication
{
    public class Az_Protocol
    {
        /// <summary>
        /// Set once by a constructor and only read afterwards, to build each request's address.
        /// </summary>
        private Credentials _cred;
        /// <summary>
        /// Both ids stay null until InitConnection runs, and each InitConnection call overwrites
        /// them with what its reply held.
        /// </summary>
        private String _conID;
        private String _objectID;
        private DownloadManager dl_mgr;
        private TorrentManager t_mgr;

        /// <summary>
        /// Fetched from the server on first read unless InitConnection already filled it, then
        /// cached; GetDownloadManager itself asks the server on every call.
        /// </summary>
        public DownloadManager DownloadManager
        {
            get
            {
                if (dl_mgr == null)
                    dl_mgr = GetDownloadManager();
                return dl_mgr;
            }
        }

        public TorrentManager TorrentManager
        {
            get
            {
                if (t_mgr == null)
                    t_mgr = GetTorrentManager();
                return t_mgr;
            }
        }

        public Az_Protocol(Credentials cred)
        {
            _cred = cred;
        }

        public Az_Protocol(String host, String port)
        {
            _cred = new Credentials(host, port);
        }

        internal System.Net.HttpWebRequest CreateRequest()
        {
            // A new request per call, since an HttpWebRequest is sent once, so every method that
            // talks to the server starts here.
            HttpWebRequest request = (HttpWebRequest)System.Net.HttpWebRequest.Create(_cred.GetAdress());
            request.Method = "POST";
            return request;
        }

        internal String ConnectionID
        {
            get
            {
                return _conID;
            }
        }

        /// <summary>
        /// Hashes a new Guid to an int and formats it in decimal, so an id can be negative, e.g.
        /// "-123".
        /// </summary>
        internal String IDGenerator()
        {
            return Guid.NewGuid().GetHashCode().ToString();
        }

        public bool InitConnection()
        {
            HttpWebRequest request = CreateRequest();
            Stream poststream = request.GetRequestStream();
            // ISO-8859-1 sets both the body's bytes and the encoding named in the XML declaration
            // that WriteStartDocument writes.
            XmlTextWriter writer = new XmlTextWriter(poststream, System.Text.Encoding.GetEncoding("ISO-8859-1"));

            writer.WriteStartDocument();
            writer.WriteStartElement("REQUEST");
            writer.WriteElementString("METHOD", "getSingleton");
            // Unlike later requests, this id is the tick count rather than IDGenerator's value,
            // and no CONNECTION_ID or OBJECT is sent because none is known yet.
            writer.WriteElementString("REQUEST_ID", DateTime.Now.Ticks.ToString());          
            writer.WriteEndElement();

            writer.WriteEndDocument();
            // Closing the writer also closes the request stream, completing the body before
            // GetResponse sends it and waits for the reply.
            writer.Close();


            // Get a web response
            Singleton sing = new Singleton(request.GetResponse().GetResponseStream());
            _conID = sing.ConID;
            _objectID = sing.objID;

            // The Singleton constructor turns a missing connection id into an empty string, so
            // that fails here as null does.
            if (!String.IsNullOrEmpty(_conID) && _objectID != null)
            {
                // Both managers are fetched eagerly here, so the properties then return cached
                // objects without another round trip.
                t_mgr = GetTorrentManager();
                dl_mgr = GetDownloadManager();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each call posts getTorrentManager against the root object id and returns a fresh
        /// TorrentManager holding this protocol instance for its own requests.
        /// </summary>
        public TorrentManager GetTorrentManager()
        {
            HttpWebRequest request = CreateRequest();
            Stream poststream = request.GetRequestStream();
            XmlTextWriter writer = new XmlTextWriter(poststream, System.Text.Encoding.GetEncoding("ISO-8859-1"));

            writer.WriteStartDocument();
            writer.WriteStartElement("REQUEST");
            writer.WriteStartElement("OBJECT");
            writer.WriteElementString("_object_id", _objectID);
            writer.WriteEndElement();
            writer.WriteElementString("METHOD", "getTorrentManager");
            writer.WriteElementString("CONNECTION_ID", _conID);
            writer.WriteElementString("REQUEST_ID", IDGenerator());
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();


            return new TorrentManager(request.GetResponse().GetResponseStream(), this);
        }

        /// <summary>
        /// Same request shape as GetTorrentManager; the reply's _object_id becomes the
        /// DownloadManager's objID, which Update, GetDownload and AddDownload put in their OBJECT
        /// element.
        /// </summary>
        public DownloadManager GetDownloadManager()
        {
            HttpWebRequest request = CreateRequest();
            Stream poststream = request.GetRequestStream();
            XmlTextWriter writer = new XmlTextWriter(poststream, System.Text.Encoding.GetEncoding("ISO-8859-1"));

            writer.WriteStartDocument();
            writer.WriteStartElement("REQUEST");
            writer.WriteStartElement("OBJECT");
            writer.WriteElementString("_object_id", _objectID);
            writer.WriteEndElement();
            writer.WriteElementString("METHOD", "getDownloadManager");
            writer.WriteElementString("CONNECTION_ID", _conID);
            writer.WriteElementString("REQUEST_ID", IDGenerator());
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();


            return new DownloadManager(request.GetResponse().GetResponseStream(), this);
        }

    }
}
