/*
 * Runs searches against a site described by one engine element. The constructor copies its param
 * entries into Parameters and its sort entries into TorrentMatchListSort objects. Search and
 * RawSearch share one path: FindSort maps the sort name to a sort or null, LoginCookie logs in
 * when Authentication.Method is set, and Request fills Search.Url and sends the cookie. Search
 * then turns each results/torrent element into a TorrentMatch carrying that cookie and re-sorts
 * the list, while RawSearch returns the reply text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace Tortafen.TorrentSearch
{
    /// <summary>
    /// Search engine of a site that answers searches in XML (results/torrent with title, url,
    /// size, seeds, leechers, date and id), configured by an engine element of MyTorrents.xml:
    /// its param elements (Search.Url, and Authentication.Method, Authentication.Url and
    /// Authentication.Data for a site that needs a login) and its sort elements.
    /// </summary>
    public class XmlTorrentSearch : ITorrentSearch
    {
        private string _name;
        private Hashtable _parameters;
        private List<TorrentMatchListSort> _sorts;

        public Hashtable Parameters
        {
            get
            {
                return this._parameters;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
        }

        public XmlTorrentSearch(XmlNode engine)
        {
            // The name attribute is required; a missing one throws here.
            this._name = engine.Attributes["name"].Value;
            this._parameters = new Hashtable();
            foreach (XmlNode param in engine.SelectNodes("param"))
            {
                // A repeated key keeps the last param's text.
                this._parameters[param.Attributes["key"].Value] = param.InnerText;
            }
            this._sorts = new List<TorrentMatchListSort>();
            foreach (XmlNode sort in engine.SelectNodes("sort"))
            {
                // Each sort needs name, iname and itype; name is what SortMethods and FindSort
                // match on.
                this._sorts.Add(new TorrentMatchListSort(sort.Attributes["name"].Value, sort.Attributes["iname"].Value, sort.Attributes["itype"].Value));
            }
        }

        public List<string> SortMethods()
        {
            // A new list on each call, in the order the sort elements appear.
            List<string> names = new List<string>();
            foreach (TorrentMatchListSort sort in this._sorts)
            {
                names.Add(sort.Name);
            }
            return names;
        }

        public bool HasOption(string option)
        {
            // Only presence counts; an empty value still turns the option on.
            return this._parameters.ContainsKey(option);
        }

        /// <summary>
        /// The site orders by the sort's iname, and the list is ordered again by its itype. An
        /// order that names no sort leaves the site's order.
        /// </summary>
        public TorrentMatchList Search(string searchString, string order, object id)
        {
            TorrentMatchListSort sort = FindSort(order);
            // A fresh login on every search when the site needs one; the cookie is not kept
            // between calls.
            string cookie = LoginCookie();
            XmlDocument reply = new XmlDocument();
            reply.LoadXml(Request(searchString, sort, cookie));

            TorrentMatchList matches = new TorrentMatchList(id);
            foreach (XmlNode node in reply.SelectNodes("results/torrent"))
            {
                TorrentMatch match = new TorrentMatch();
                // Each torrent needs all seven child elements; a missing one throws when its
                // InnerText is read.
                match.Title = node.SelectSingleNode("title").InnerText;
                match.Url = node.SelectSingleNode("url").InnerText;
                // XmlConvert reads numbers independently of the machine culture, so 1500000000 or
                // 1.5E9 parse but 1,5 does not.
                match.Size = XmlConvert.ToDouble(node.SelectSingleNode("size").InnerText);
                match.Seed = XmlConvert.ToInt32(node.SelectSingleNode("seeds").InnerText);
                match.Leech = XmlConvert.ToInt32(node.SelectSingleNode("leechers").InnerText);
                // RoundtripKind keeps a trailing Z as UTC and an offset as local time.
                match.Date = XmlConvert.ToDateTime(node.SelectSingleNode("date").InnerText, XmlDateTimeSerializationMode.RoundtripKind);
                match.Id = node.SelectSingleNode("id").InnerText;
                match.cookie = cookie;
                matches.Add(match);
            }
            if (sort != null)
            {
                matches.Sort(sort);
            }
            return matches;
        }

        public string RawSearch(string searchString, string order, object id)
        {
            return Request(searchString, FindSort(order), LoginCookie());
        }

        /// <summary>
        /// Posts Authentication.Data to Authentication.Url; the reply sets the session cookie.
        /// </summary>
        public HttpWebResponse Login()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this._parameters["Authentication.Url"] as string);
            request.Method = this._parameters["Authentication.Method"] as string;
            // Redirects are off, so the response is the login reply itself, whose Set-Cookie
            // header LoginCookie reads.
            request.AllowAutoRedirect = false;
            // Only POST sends a body; other methods never send Authentication.Data.
            if (request.Method == "POST")
            {
                byte[] data = Encoding.UTF8.GetBytes(this._parameters["Authentication.Data"] as string ?? "");
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            return (HttpWebResponse)request.GetResponse();
        }

        private TorrentMatchListSort FindSort(string order)
        {
            foreach (TorrentMatchListSort sort in this._sorts)
            {
                if (sort.Name == order)
                {
                    return sort;
                }
            }
            return null;
        }

        /// <summary>
        /// The "name=value" session cookie of a login, or null for a site without one
        /// </summary>
        private string LoginCookie()
        {
            if (!HasOption("Authentication.Method"))
            {
                return null;
            }
            using (HttpWebResponse response = Login())
            {
                string setCookie = response.Headers["Set-Cookie"];
                // Keeps the part before the first semicolon: sid=abc; path=/; HttpOnly becomes
                // sid=abc. A reply without the header gives null, and the search then goes out
                // without a cookie.
                return setCookie == null ? null : setCookie.Split(';')[0];
            }
        }

        private string Request(string searchString, TorrentMatchListSort sort, string cookie)
        {
            // Search.Url is a format string with {0} for the term and {1} for the sort's iname.
            // The term big buck becomes big%20buck, and no sort leaves {1} empty.
            string url = string.Format(this._parameters["Search.Url"] as string, Uri.EscapeDataString(searchString), sort == null ? "" : sort.IName);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (cookie != null)
            {
                request.Headers[HttpRequestHeader.Cookie] = cookie;
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                // The whole reply is read as text; Search parses it as XML, and RawSearch returns
                // it as is.
                return reader.ReadToEnd();
            }
        }
    }
}
