/*
 * Wraps one remote download object: the constructor parses an XML description of it, and each
 * action method sends an XML request naming that object over HTTP. The constructor copies scalar
 * values by XPath. It then re-wraps the stats, torrent and announce_result subtrees so that Stats,
 * Torrent and Scrape_Result can each parse their own stream, and finally fetches the category with
 * a live request. Every request goes through the shared Az_Protocol, which supplies the HTTP
 * request, the connection id and a new request id. Most properties return values captured at
 * construction, while Rank calls the remote side on every get and set.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Net;

namespace AzureusEngine.AzCommunication
{
    /// <summary>
    /// Inherits objID, doc and the Get*Value helpers from Singleton; objID is what every request
    /// below sends as _object_id to name this download.
    /// </summary>
    public class Download :Singleton 
    {
        /// <summary>
        /// Supplies the HTTP request plus CONNECTION_ID and REQUEST_ID for every call; it must be
        /// assigned before getCategory runs in the constructor.
        /// </summary>
        private Az_Protocol prot;
        private bool _Force_Start;
        private bool _Complete;
        private long _creationTime;
        private double _max_dl;
        private double _max_ul;
        private bool _msgs_enabled;
        private string _name;
        private bool _persistend;
        private int _position;
        private bool _paused;
        /// <summary>
        /// Read once at construction by getCategory and returned by the Category getter; setting
        /// Category sends a change but does not rewrite this field.
        /// </summary>
        private string _category;

        /// <summary>
        /// Raw integer from the state element, kept as read; State converts it on each access.
        /// </summary>
        private int _state;
        private int _substate;
        
        private Stats _stats;
        private Torrent _torrent;

        /// <summary>
        /// Filled from the announce_result element, though it is exposed under the Scrape_Result
        /// name.
        /// </summary>
        private Scrape_Result _announceResult;


        #region Properties

        public long CreationTime
        {
            get
            {
                return _creationTime;
            }
        }
        public bool Completed
        {
            get
            {
                return _Complete;
            }
        }
        public double MaxDownload
        {
            get
            {
                return _max_dl;
            }
        }
        public double MaxUpload
        {
            get
            {
                return _max_ul;
            }
        }
        public bool Messaging_Enabled
        {
            get
            {
                return _msgs_enabled;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
        }
        public bool Persistend
        {
            get
            {
                return _persistend;
            }
        }
        public int Position
        {
            get
            {
                return _position;
            }
        }
        public bool Paused
        {
            get
            {
                return _paused;
            }
        }

        public bool ForceStart
        {
            get
            {
                return _Force_Start;
            }
        }
        public bool Stopped
        {
            get
            {
                // Exact, case-sensitive match on the status text, so a status of "Stopped" gives
                // false.
                return _stats.Status == "STOPPED";
            }
        }

        public long Remaining
        {
            get
            {
                // The cast applies to the difference before the multiply by 1048576; e.g. Size 10
                // and Downloaded 4 give 6 * 1048576 = 6291456, and any fraction in the difference
                // is dropped first.
                return (long)(_torrent.Size-_stats.Downloaded)*1048576;
            }
        }
        public Stats Stats
        {
            get
            {
                return _stats;
            }
        }
        public Torrent Torrent
        {
            get
            {
                return _torrent;
            }
        }
        public Scrape_Result Scrape_Result
        {
            get
            {
                return _announceResult;
            }
        }

        public DownloadState State
        {
            get
            {
                // Enum.ToObject does not validate, so a state outside 1 to 9 yields an unnamed
                // DownloadState value instead of throwing.
                return (DownloadState) Enum.ToObject(typeof(DownloadState),_state);
            }
        }
        #endregion

        /// <summary>
        /// Parses the download description, then makes one network round trip for the category, so
        /// creating a Download blocks on the remote side.
        /// </summary>
        internal
        Download(Stream stream, Az_Protocol prot)
            : base(stream)
        {
            this.prot = prot;
            _Complete = GetBoolValue("//complete");
            // Convert.ToInt64 turns a null string into 0 but throws FormatException on non-numeric
            // text.
            _creationTime = Convert.ToInt64(GetStringValue("//creation_time"));
            _max_dl = GetDoubleValue("//max_download_rate");
            _max_ul = GetDoubleValue("//max_upload_rate");
            _msgs_enabled = GetBoolValue("//messaging_enabled");
            _paused = GetBoolValue("//paused");
            _persistend = GetBoolValue("//persistent");
            _position = GetIntValue("//position");
            _Force_Start = GetBoolValue("//force_start");
            _name = GetStringValue("//name");
            _state = GetIntValue("//state");


            // InnerXml of stats may hold several sibling elements; wrapping it in a single root
            // makes it a well-formed document for the nested parser. If the stats, torrent or
            // announce_result element is absent, SelectSingleNode returns null and this line
            // throws.
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes("<root>" + doc.SelectSingleNode("//stats").InnerXml + "</root>"));
            _stats = new Stats(ms);
            ms = new MemoryStream(Encoding.UTF8.GetBytes("<root>" + doc.SelectSingleNode("//torrent").InnerXml + "</root>"));
            _torrent = new Torrent(ms);

            ms = new MemoryStream(Encoding.UTF8.GetBytes("<root>" + doc.SelectSingleNode("//announce_result").InnerXml + "</root>"));
            _announceResult = new Scrape_Result(ms);

            // Sends getAttribute with TorrentManager.TA_CATEGORY, so a TorrentManager must already
            // have set that id; otherwise the empty default is sent.
            _category = getCategory();
        }


        #region Methods
        /// <summary>
        /// Stops download
        /// </summary>
        /// <returns>Fail</returns>
        public bool Stop()
        {
            // Every action follows the same steps: open the request stream, write REQUEST with the
            // OBJECT id, METHOD, CONNECTION_ID and REQUEST_ID, close the writer, then read the
            // reply.
            HttpWebRequest request = prot.CreateRequest();
            Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            xmlText.WriteElementString("METHOD", "stop");

            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            // IDGenerator is called once per request, so each call carries its own REQUEST_ID.
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());

            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            // Closing the writer also closes the request stream, which has to happen before
            // GetResponse can send the body.
            xmlText.Close();
            using (StreamReader streamReader = new StreamReader(request.GetResponse().GetResponseStream()))
                // True means failure: the response holds an ERROR element, in any case.
                return streamReader.ReadToEnd().ToLower().Contains("<error");
        }
        /// <summary>
        /// Restart/Starts download
        /// </summary>
        /// <returns>Fail</returns>
        public bool Start()
        {
            HttpWebRequest request = prot.CreateRequest();
            Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            // The same remote method serves for both a first start and a restart.
            xmlText.WriteElementString("METHOD", "restart");

            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());

            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            xmlText.Close();
            using (StreamReader streamReader = new StreamReader(request.GetResponse().GetResponseStream()))
                return streamReader.ReadToEnd().ToLower().Contains("<error");
        }
        /// <summary>
        /// Pauses download
        /// </summary>
        /// <returns>Fail</returns>
        public bool Pause()
        {
            HttpWebRequest request = prot.CreateRequest();
            Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            // Pause returns true on failure, judged by the same error-text check as Stop.
            xmlText.WriteElementString("METHOD", "pause");

            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());

            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            xmlText.Close();
            using (StreamReader streamReader = new StreamReader(request.GetResponse().GetResponseStream()))
                return streamReader.ReadToEnd().ToLower().Contains("<error");
        }
        /// <summary>
        /// Remove download
        /// </summary>
        /// <param name="RemoveData">Boolean value whether to remove the data or not</param>
        /// <returns>Fail</returns>
        public bool Remove(bool RemoveData)
        {
            HttpWebRequest request = prot.CreateRequest();
            Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            // The bracketed types select the two-boolean overload on the remote side, so PARAMS
            // must carry exactly two ENTRY elements in index order.
            xmlText.WriteElementString("METHOD", "remove[boolean,boolean]");

            // add parameters
            xmlText.WriteStartElement("PARAMS");

            xmlText.WriteStartElement("ENTRY");
            xmlText.WriteAttributeString("index", "0");
            // The first argument is always true; only the second follows the caller.
            xmlText.WriteValue(true);
            xmlText.WriteEndElement();

            xmlText.WriteStartElement("ENTRY");
            xmlText.WriteAttributeString("index", "1");
            // WriteValue writes a bool as "true" or "false".
            xmlText.WriteValue(RemoveData);
            xmlText.WriteEndElement();

            xmlText.WriteEndElement();

            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());

            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            xmlText.Close();
            using (StreamReader streamReader = new StreamReader(request.GetResponse().GetResponseStream()))
                return streamReader.ReadToEnd().ToLower().Contains("<error");
        }


        /// <summary>
        /// Sets category of the download
        /// </summary>
        /// <param name="Category"></param>
        private bool SetCategory(string Category)
        {
            HttpWebRequest request = prot.CreateRequest();
            Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            // Targets the two-argument setAttribute overload: an attribute object reference, then
            // the string value.
            xmlText.WriteElementString("METHOD", "setAttribute[TorrentAttribute,String]");

            xmlText.WriteStartElement("PARAMS");

            xmlText.WriteStartElement("ENTRY");
            xmlText.WriteAttributeString("index", "0");

            // The attribute is passed as a nested OBJECT reference by id, not as plain text.
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", TorrentManager.TA_CATEGORY);
            xmlText.WriteEndElement();
            xmlText.WriteEndElement();

            xmlText.WriteStartElement("ENTRY");
            xmlText.WriteAttributeString("index", "1");
            // The category text is written as the second ENTRY.
            xmlText.WriteValue(Category);
            xmlText.WriteEndElement();

            xmlText.WriteEndElement();

            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());

            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            xmlText.Close();
            // True means the reply held an error element; the Category setter discards this
            // result.
            using (StreamReader streamReader = new StreamReader(request.GetResponse().GetResponseStream()))
                return streamReader.ReadToEnd().ToLower().Contains("<error");
        }

        /// <summary>
        /// Gets category of the download
        /// </summary>
        /// <returns>Category as string</returns>
        private string getCategory()
        {
            HttpWebRequest request = prot.CreateRequest();
            Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            // This getAttribute call sends a single attribute reference and reads the value from
            // the reply.
            xmlText.WriteElementString("METHOD", "getAttribute[TorrentAttribute]");
            xmlText.WriteStartElement("PARAMS");

            // This ENTRY has no index attribute, unlike the ENTRY elements in SetCategory and
            // setRank.
            xmlText.WriteStartElement("ENTRY");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", TorrentManager.TA_CATEGORY);
            xmlText.WriteEndElement();
            xmlText.WriteEndElement();

            xmlText.WriteEndElement();

            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());

            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            xmlText.Close();
            XmlDocument doc = new XmlDocument();
            using (WebResponse response = request.GetResponse()) doc.Load(response.GetResponseStream());
            // Expects a RESPONSE element in the reply; if none is present Answ is null and the
            // next line throws.
            XmlNode Answ = doc.SelectSingleNode("//RESPONSE");
            if (Answ.InnerText == null) return "";
            else return Answ.InnerText;
        }

        /// <summary>
        /// Gets rank of the download in the queue
        /// </summary>
        /// <returns>Rank</returns>
        private int getRank()
        {
            HttpWebRequest request = prot.CreateRequest();
            Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            // Sends getPriority with no parameters; the reply body is the rank.
            xmlText.WriteElementString("METHOD", "getPriority");

            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());

            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            xmlText.Close();
            XmlDocument doc = new XmlDocument();
            using (WebResponse response = request.GetResponse()) doc.Load(response.GetResponseStream());
            int retval;
            // When the reply text is not a whole number, such as an error message, TryParse leaves
            // retval at 0, so 0 comes back.
            int.TryParse(doc.DocumentElement.InnerText, out retval);
            return retval;
        }

        /// <summary>
        /// Gets or Sets rank of the download in the queue
        /// </summary>
        public int Rank
        {
            get
            {
                // Each read makes a network round trip; nothing is cached.
                return getRank();
            }
            set
            {
                // Each write sends setIndex at once and does not report failure.
                setRank(value);
            }
        }

        /// <summary>
        /// Sets rank of the download
        /// </summary>
        /// <param name="val"></param>
        private void setRank(int val)
        {
            HttpWebRequest request = prot.CreateRequest();
            Stream send = request.GetRequestStream();
            XmlTextWriter xmlText = new XmlTextWriter(send, Encoding.GetEncoding("ISO-8859-1"));
            xmlText.WriteStartDocument();
            xmlText.WriteStartElement("REQUEST");
            xmlText.WriteStartElement("OBJECT");
            xmlText.WriteElementString("_object_id", objID);
            xmlText.WriteEndElement();
            // Writes to the remote setIndex[int] method, while the getter reads getPriority.
            xmlText.WriteElementString("METHOD", "setIndex[int]");
            xmlText.WriteStartElement("PARAMS");
            xmlText.WriteStartElement("ENTRY");
            xmlText.WriteAttributeString("index", "0");
            xmlText.WriteValue(val);
            xmlText.WriteEndElement();
            xmlText.WriteEndElement();
            // add generic data 
            xmlText.WriteElementString("CONNECTION_ID", prot.ConnectionID);
            xmlText.WriteElementString("REQUEST_ID", prot.IDGenerator());

            xmlText.WriteEndElement();
            xmlText.WriteEndDocument();
            xmlText.Close();
            // The reply is closed unread, so an error from the remote side goes unnoticed.
            request.GetResponse().Close();
        }

        /// <summary>
        /// Gets or sets Category of the download.
        /// </summary>
        public string Category
        {
            get
            {
                // Returns the value captured at construction, not the current remote category.
                return _category;
            }
            set
            {
                // The change goes to the remote side only; _category keeps its old value, so a
                // later get still returns what was read at construction.
                SetCategory(value);
            }
        }
        #endregion
    }
}
