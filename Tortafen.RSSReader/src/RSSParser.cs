/*
 * Reads an RSS 2.0 or Atom document from a stream into an IRSSChannel. Each entry point resets the
 * channel and loads the whole document with external resolution switched off. It then copies the
 * channel-level title, link, description and language. Next it builds one RSSItem per item or
 * entry and appends it to channel.Items in document order. Missing elements mostly become empty
 * strings, and a missing date becomes DateTime(0). The first Parse overload also rewrites each
 * item link from a captured TID and a download base.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Xml;
using System.IO;

namespace Tortafen.RSSReader
{
    public class RSSParser
    {
        #region Constructors
        /// <summary>
        /// We'd rather not create parser objects, but instead use it as static object.
        /// </summary>
        public RSSParser()
        {
        }
        #endregion // constructors

        #region Member Functions
        /// <summary>
        /// Static function to parse streams
        /// </summary>
        /// <param name="channel">a channel to put the parsed data into</param>
        /// <param name="stream">stream to read RSS data from.</param>
/// <param name="url">ignored</param>
        internal static void Parse(ref IRSSChannel channel, System.IO.Stream stream, string url, Regex ToTransform, string baseDownload)
        {
            // The reset happens before the stream is read, so if loading or parsing throws, the
            // channel stays reset and holds only the items appended before the failure.
            channel.Reset();

            // load params to xmldocument
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            // With no resolver, DTDs and external entities named in the feed are not fetched.
            xml.XmlResolver = null;
            // Load reads the whole stream and throws XmlException on malformed XML before any
            // channel field is set.
            xml.Load(stream);

            // Parse Channel Parameters
            XmlNode node;
            node = xml.SelectSingleNode("/rss/channel/title");
            // A missing element gives an empty string rather than null, here and for most fields
            // below.
            channel.Title = node != null ? node.InnerText : "";
            node = xml.SelectSingleNode("/rss/channel/link");
            channel.Link = node != null ? node.InnerText : "";
            node = xml.SelectSingleNode("/rss/channel/description");
            channel.Description = node != null ? node.InnerText : "";
            node = xml.SelectSingleNode("/rss/channel/language");
            channel.Language = node != null ? node.InnerText : "";
            
            // Get items
            XmlNodeList nodeList = xml.SelectNodes("/rss/channel/item");
            // A channel with no items yields an empty node list, so nothing is appended.
            foreach (XmlNode xn in nodeList)
            {
                RSSItem item = new RSSItem();

                // parse item params
                node = xn.SelectSingleNode("title");
                item.Title = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("link");
                // With no link element, item.Link is left null rather than empty.
                if (node != null)
                {
                    string EncodedLink = node.InnerText;
                    // The regex must define a group named TID; when it does not match, the group's
                    // Value is empty and the link becomes the base followed by a slash.
                    Match m = ToTransform.Match(EncodedLink);
                    string TID = m.Groups["TID"].Value;
                    // Exactly one slash joins base and id: base 'dl' or 'dl/' with TID '42' both
                    // give 'dl/42'.
                    if (baseDownload.EndsWith("/"))
                    {
                        item.Link = baseDownload + TID;
                    }
                    else
                        item.Link = baseDownload + "/" + TID;
                }
                node = xn.SelectSingleNode("description");
                item.Description = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("author");
                item.Author = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("category");
                item.Category = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("comments");
                item.Commments = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("enclosure");
                item.Enclosure = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("guid");
                item.Guid = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("pubDate");
                if (node == null)
                {
                    // Tick zero, 1 January 0001, is the smallest DateTime, so undated items sort
                    // last in RSSItemListComparer's newest-first order.
                    item.PublishDate = new DateTime(0);
                }
                else
                {
                    // PubDate can be like:  Wed, 20 Jun 2007 17:51:22 EEST
                    //
                    // WARNING: Check that your locale info format is correct. It can match - . or /
                    //
                    // Parse takes numeric offsets such as +03:00 or +0300 and the zone names GMT
                    // and Z; other zone names throw FormatException, which stops the whole parse
                    // after the items already added.
                    item.PublishDate = DateTime.Parse(node.InnerText, DateTimeFormatInfo.InvariantInfo);
                }
                node = xn.SelectSingleNode("source");
                item.Source = node != null ? node.InnerText : "";
                channel.Items.Add(item);
            }
        }
        internal static void ParseAtom(ref IRSSChannel channel, System.IO.Stream stream, string url)
        {
            channel.Reset();

            // load params to xmldocument
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.XmlResolver = null;
            // parse namespace
            XmlNamespaceManager nm = new XmlNamespaceManager(xml.NameTable);
            // Atom elements live in a default namespace, which XPath cannot match by bare names,
            // so every query uses this prefix and passes the manager.
            nm.AddNamespace("atom", "http://www.w3.org/2005/Atom");
            xml.Load(stream);

            // Parse Channel Parameters
            XmlNode node;
            node = xml.SelectSingleNode("/atom:feed/atom:title", nm);
            channel.Title = node != null ? node.InnerText : "";
            // Takes the first link element only; GetAttribute returns an empty string when href is
            // absent.
            node = xml.SelectSingleNode("/atom:feed/atom:link", nm);
            // An Atom link keeps its address in the href attribute.
            channel.Link = node != null ? ((XmlElement)node).GetAttribute("href") : "";
            node = xml.SelectSingleNode("/atom:feed/atom:subtitle", nm);
            channel.Description = node != null ? node.InnerText : "";
            // Language is not read from Atom and is set to null, not the empty string the RSS
            // paths use.
            channel.Language = null;

            // Get items
            XmlNodeList nodeList = xml.SelectNodes("/atom:feed/atom:entry",nm);
            foreach (XmlNode xn in nodeList)
            {
                RSSItem item = new RSSItem();

                // parse item params
                node = xn.SelectSingleNode("atom:title", nm);
                item.Title = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("atom:link", nm);
                // Only the first link element of each entry is read, whatever its rel.
                item.Link = node != null ? ((XmlElement)node).GetAttribute("href") : "";
                node = xn.SelectSingleNode("atom:summary", nm);
                item.Description = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("atom:author", nm);
                // InnerText joins the text of all child elements, such as name and email, with no
                // separator between them.
                item.Author = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("atom:category", nm);
                item.Category = node != null ? node.InnerText : "";
                item.Commments = null;
                item.Enclosure = null;
                node = xn.SelectSingleNode("atom:id", nm);
                item.Guid = node != null ? node.InnerText : "";
                // The entry's updated time, not published, becomes PublishDate.
                node = xn.SelectSingleNode("atom:updated", nm); // 2007-04-02T06:15:33Z
                
                if (node == null)
                {
                    item.PublishDate = new DateTime(0);
                }
                else
                {
                    // XmlConvert expects an XML Schema dateTime like the one shown above and
                    // throws FormatException otherwise, ending the parse after the items already
                    // added.
                    item.PublishDate = XmlConvert.ToDateTime(node.InnerText);
                }
                node = xn.SelectSingleNode("atom:source", nm);
                item.Source = node != null ? node.InnerText : "";
                channel.Items.Add(item);
            }
        }
        /// <summary>
        /// Static function to parse streams
        /// </summary>
        /// <param name="channel">a channel to put the parsed data into</param>
        /// <param name="stream">stream to read RSS data from.</param>
        /// <param name="url">ignored</param>
        internal static void Parse(ref IRSSChannel channel, System.IO.Stream stream, string url)
        {
            // Same as the link-rewriting overload except that item links are copied as written.
            channel.Reset();

            // load params to xmldocument
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.XmlResolver = null;
            xml.Load(stream);
            // Parse Channel Parameters
            XmlNode node;
            node = xml.SelectSingleNode("/rss/channel/title");
            channel.Title = node != null ? node.InnerText : "";
            node = xml.SelectSingleNode("/rss/channel/link");
            channel.Link = node != null ? node.InnerText : "";
            node = xml.SelectSingleNode("/rss/channel/description");
            channel.Description = node != null ? node.InnerText : "";
            node = xml.SelectSingleNode("/rss/channel/language");
            channel.Language = node != null ? node.InnerText : "";
            // Get items
            XmlNodeList nodeList = xml.SelectNodes("/rss/channel/item");
            foreach (XmlNode xn in nodeList)
            {
                RSSItem item = new RSSItem();

                // parse item params
                node = xn.SelectSingleNode("title");
                item.Title = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("link");
                // Unlike the other overload, a missing link here gives an empty string.
                item.Link = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("description");
                item.Description = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("author");
                item.Author = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("category");
                item.Category = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("comments");
                item.Commments = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("enclosure");
                item.Enclosure = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("guid");
                item.Guid = node != null ? node.InnerText : "";
                node = xn.SelectSingleNode("pubDate");
                // DateTime.Parse converts a string carrying an offset, GMT or Z to local time; one
                // without any zone is taken as written.
                if (node == null)
                {
                    item.PublishDate = new DateTime(0);
                }
                else
                {
                    // PubDate can be like:  Wed, 20 Jun 2007 17:51:22 EEST
                    //
                    // WARNING: Check that your locale info format is correct. It can match - . or /
                    //
                    item.PublishDate = DateTime.Parse(node.InnerText, DateTimeFormatInfo.InvariantInfo);
                }
                node = xn.SelectSingleNode("source");
                item.Source = node != null ? node.InnerText : "";
                channel.Items.Add(item);
            }
        }
        #endregion
    }
}
