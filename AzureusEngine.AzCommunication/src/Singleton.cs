/*
 * Base for objects parsed from a server reply: a constructor loads the reply into an XmlDocument,
 * keeps it for subclasses, and pulls out the connection and object ids. Subclass constructors then
 * read their own fields through the typed getters. Each getter runs an XPath against the stored
 * document and falls back to a default when the node is absent.
 */
using System;
using System.IO;
using System.Xml;

namespace AzureusEngine.AzCommunication
{
    public class Singleton
    {
        private string _conID;
        private string _objID;

        /// <summary>
        /// Stays null after the parameterless constructor, so the getters then reach their catch
        /// blocks and return their defaults.
        /// </summary>
        protected XmlDocument doc;

        /// <summary>
        /// A missing node makes SelectSingleNode return null rather than throw; it yields "" here,
        /// as 0 or false in the getters below.
        /// </summary>
        protected String GetStringValue(String Key)
        {
            XmlNode x;
            try
            {
                x = doc.DocumentElement.SelectSingleNode(Key);
                if (x == null)
                    return "";
            }
            catch
            {
                return "";
            }

            return x.InnerText;
        }

        /// <summary>
        /// Only the lookup is inside the try: text that is present but not an integer, empty text
        /// included, makes Convert.ToInt32 throw to the caller.
        /// </summary>
        protected int GetIntValue(String Key)
        {
            XmlNode x;
            try
            {
                x = doc.DocumentElement.SelectSingleNode(Key);
                if (x == null)
                    return 0;
            }
            catch
            {
                return 0;
            }

            return Convert.ToInt32(x.InnerText);
        }

        protected double GetDoubleValue(String Key)
        {
            XmlNode x=null;
            try
            {
                x = doc.DocumentElement.SelectSingleNode(Key);

                if (x == null)
                    return 0;
            }
            catch
            {
                return 0;
            }
            

            // Invariant culture makes "1.5" parse as one and a half under any machine locale; as
            // with the integer getter, unparsable text throws.
            return Convert.ToDouble(x.InnerText, System.Globalization.CultureInfo.InvariantCulture);
        }

        protected bool GetBoolValue(String Key)
        {
            XmlNode x;
            try
            {
                x = doc.DocumentElement.SelectSingleNode(Key);
                if (x == null)
                    return false;
            }
            catch
            {
                return false;
            }


            // Accepts "true" or "false" in any letter case, with surrounding whitespace allowed;
            // other text throws FormatException.
            return Convert.ToBoolean(x.InnerText);
        }

        public string ConID
        {
            get
            {
                return _conID;
            }
            set
            {
                _conID = value;
            }
        }

        public string objID
        {
            get
            {
                return _objID;
            }
            set
            {
                _objID = value;
            }
        }

        public Singleton()
        {
        }

        internal Singleton(Stream stream)
        {
            doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(stream);
            // The stream is closed here after loading, so callers that pass a response stream do
            // not close it themselves.
            stream.Close();

            try
            {
                _conID = doc.DocumentElement.SelectSingleNode(@"//_connection_id").InnerText;
            }
            catch (Exception)
            {
                _conID = "";
            }

            // Takes the first match anywhere in the document; unlike the connection id, a reply
            // with no _object_id element throws NullReferenceException here.
            _objID = doc.DocumentElement.SelectSingleNode(@"//_object_id").InnerText;
        }

        /// <summary>
        /// Reads the same two ids as the Stream constructor, but both lookups are unguarded, so a
        /// missing connection id also throws.
        /// </summary>
        internal Singleton(XmlReader rdr)
        {
            doc = new XmlDocument();
            doc.Load(rdr);

            _conID = doc.DocumentElement.SelectSingleNode(@"//_connection_id").InnerText;
            _objID = doc.DocumentElement.SelectSingleNode(@"//_object_id").InnerText;
        }
    }
}
