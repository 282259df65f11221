/*
 * Wraps the server's download manager object, whose id comes from the reply parsed by the
 * Singleton base constructor. Every call builds a REQUEST naming that object id and a METHOD, plus
 * the connection id and a fresh request id borrowed from the Az_Protocol passed in. Update fetches
 * all downloads and caches them as a list. GetDownload and AddDownload instead return a single
 * Download parsed from their reply and leave the cached list untouched.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Net;

namespace AzureusEngine.AzCommunication
{
    public class DownloadManager : Singleton
    {
        private Az_Protocol prot;
        private bool _CanPause;
        private bool _CanResume;
        private bool _IsSeedingOnly;
        /// <summary>
        /// Null until the first Update; Downloads returns it as is, and each Update replaces it
        /// with a new list rather than merging.
        /// </summary>
        private List<Download> downloads;

        internal DownloadManager(Stream stream, Az_Protocol prot)
            : base(stream)
        {
            this.prot = prot;
        }

        public ICollection<Download> Downloads
        {
            get
            {
                return downloads; 
            }
        }

        /// <summary>
        /// Builds a new list on each read from the last Update's downloads whose Stopped is false;
        /// it throws if Update has never run, since downloads is then null.
        /// </summary>
        public ICollection<Download> ActiveDownloads
        {
            get
            {
                List<Download> active = new List<Download>();
                foreach (Download dl in downloads)
                {
                    if (!dl.Stopped)
                        active.Add(dl);
                }
                return active;

            }
        }

        public void Update()
        {
            HttpWebRequest request = prot.CreateRequest();
            Stream poststream = request.GetRequestStream();
            XmlTextWriter writer = new XmlTextWriter(poststream, System.Text.Encoding.GetEncoding("ISO-8859-1"));

            request.KeepAlive = true; //Keep alive since we'll send more requests

            writer.WriteStartDocument();
            writer.WriteStartElement("REQUEST");
            writer.WriteStartElement("OBJECT");
            writer.WriteElementString("_object_id", objID);
            writer.WriteEndElement();
            writer.WriteElementString("METHOD", "getDownloads");
            writer.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            writer.WriteElementString("REQUEST_ID", prot.IDGenerator());
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();


            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser fetches no external DTDs or entities named in the
            // reply.
            doc.XmlResolver = null;
            using (WebResponse response = request.GetResponse()) doc.Load(response.GetResponseStream());

            // Matches ENTRY elements at any depth in the reply; each one becomes a Download below.
            XmlNodeList nodeList = doc.DocumentElement.SelectNodes(@"//ENTRY");

            downloads = new List<Download>();
            foreach (XmlNode node in nodeList)
            {
                // Each entry's children get a new root so every Download parses its own small
                // document; otherwise the //_object_id lookup in the Singleton constructor would
                // take the first id in the whole reply, and every Download would share it.
                String xml = @"<root>" + node.InnerXml + "</root>";

                // The string is encoded as UTF-8 bytes, and the wrapper has no XML declaration, so
                // the parser reads them as UTF-8 by default.
                MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml));

                Download dl = new Download(stream, prot);
                downloads.Add(dl);
            }
        }

        /// <summary>
        /// Passes the given id as the single object parameter inside PARAMS/ENTRY/OBJECT; the reply
        /// becomes a new Download, not an entry of the cached list.
        /// </summary>
        public Download GetDownload(String TorrentID)
        {
            HttpWebRequest request = prot.CreateRequest();
            Stream poststream = request.GetRequestStream();
            XmlTextWriter writer = new XmlTextWriter(poststream, System.Text.Encoding.GetEncoding("ISO-8859-1"));

            writer.WriteStartDocument();
            writer.WriteStartElement("REQUEST");
            writer.WriteStartElement("OBJECT");
            writer.WriteElementString("_object_id", objID);
            writer.WriteEndElement();
            writer.WriteElementString("METHOD", "getDownload[Torrent]");
            writer.WriteStartElement("PARAMS");
            writer.WriteStartElement("ENTRY");
            writer.WriteStartElement("OBJECT");
            writer.WriteElementString("_object_id", TorrentID);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            writer.WriteElementString("REQUEST_ID", prot.IDGenerator());
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();

            return new Download(request.GetResponse().GetResponseStream(),prot);
        }

        /// <summary>
        /// Same request as GetDownload but with METHOD addDownload[Torrent], and the parameter is
        /// the Torrent's objID, set when its reply was parsed.
        /// </summary>
        public Download AddDownload(Torrent Torrent)
        {
            HttpWebRequest request = prot.CreateRequest();
            Stream poststream = request.GetRequestStream();
            XmlTextWriter writer = new XmlTextWriter(poststream, System.Text.Encoding.GetEncoding("ISO-8859-1"));

            writer.WriteStartDocument();
            writer.WriteStartElement("REQUEST");
            writer.WriteStartElement("OBJECT");
            writer.WriteElementString("_object_id", objID);
            writer.WriteEndElement();
            writer.WriteElementString("METHOD", "addDownload[Torrent]");
            writer.WriteStartElement("PARAMS");
            writer.WriteStartElement("ENTRY");
            writer.WriteStartElement("OBJECT");
            writer.WriteElementString("_object_id", Torrent.objID);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            writer.WriteElementString("REQUEST_ID", prot.IDGenerator());
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();


            return new Download(request.GetResponse().GetResponseStream(), prot);
        }
    }
}
