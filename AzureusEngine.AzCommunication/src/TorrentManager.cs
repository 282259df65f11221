/*
 * Talks to the remote torrent-manager object through the same XML-over-HTTP request format that
 * Download uses. Building an instance immediately asks the remote side for the id of its
 * "Category" attribute and stores it in a static field. Download reads that field when it gets or
 * sets its category. The other two methods send a URL or raw torrent bytes and wrap the reply
 * stream in a new object.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;

namespace AzureusEngine.AzCommunication
{
    public class TorrentManager : Singleton
    {

        private Az_Protocol prot;

        internal
        TorrentManager(Stream stream, Az_Protocol prot)
            : base(stream)
        {
            this.prot = prot;
            // Runs during construction so that TA_CATEGORY is filled before any Download needs it.
            CategoryAttributeID();
        }


        /// <summary>
        /// Static and shared by every instance; each TorrentManager built overwrites it with the id
        /// it receives.
        /// </summary>
        internal static string TA_CATEGORY = "";

        internal void CategoryAttributeID()
        {
            System.Net.HttpWebRequest request = prot.CreateRequest();
            System.IO.Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            xmlText.WriteElementString("METHOD", "getAttribute[String]");
            xmlText.WriteStartElement("PARAMS");
            // Passes the attribute name as a plain string, selecting the getAttribute[String]
            // overload.
            xmlText.WriteElementString("ENTRY", "Category");
            xmlText.WriteEndElement();
            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());
            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            xmlText.Close();
            // The reply describes an attribute object; parsing it with the base class yields its
            // objID.
            Singleton s = new Singleton(request.GetResponse().GetResponseStream());

            TA_CATEGORY = s.objID;
        }

        public
        TorrentDownloader GetURLDownloader(string URL)
        {
            System.Net.HttpWebRequest request = prot.CreateRequest();
            System.IO.Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            // Sends the URL as its only parameter; the reply describes a downloader object.
            xmlText.WriteElementString("METHOD", "getURLDownloader[URL]");

            xmlText.WriteStartElement("PARAMS");
            xmlText.WriteElementString("ENTRY", URL);
            xmlText.WriteEndElement();
            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());

            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            xmlText.Close();
            // The reply stream is handed straight to TorrentDownloader together with prot, so the
            // new object can issue its own requests.
            return new TorrentDownloader(request.GetResponse().GetResponseStream(), prot);
        }

        public 
        Torrent createFromBEncodedData(byte[] arr)
        {
            // BitConverter gives pairs joined by dashes, e.g. {0x0A, 0xFF} becomes "0A-FF";
            // removing the dashes leaves "0AFF". An empty array gives an empty string.
            string hex = BitConverter.ToString(arr);
            hex = hex.Replace("-", "");
            System.Net.HttpWebRequest request = prot.CreateRequest();
            System.IO.Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            xmlText.WriteElementString("METHOD", "createFromBEncodedData[byte[]]");

            xmlText.WriteStartElement("PARAMS");
            // The bytes travel as that hex text inside a single ENTRY.
            xmlText.WriteElementString("ENTRY", hex);
            xmlText.WriteEndElement();
            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());

            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            xmlText.Close();
            // Unlike the downloader, the Torrent is built from the reply stream alone, without
            // prot.
            return new Torrent(request.GetResponse().GetResponseStream());
        }


    }
}
