/*
 * Holds one feed entry's fields as plain read-write properties; RSSParser fills them from RSS or
 * Atom items, and RSSItemList sorts them by PublishDate.
 */
using System;

namespace Tortafen.RSSReader
{
    public class RSSItem
    {
        // standart tags
        private string _title;
        /// <summary>
        /// Left null by the link-rewriting Parse overload when the item has no link element;
        /// otherwise holds whatever the parser produced.
        /// </summary>
        private string _link;
        private string _description;
        private string _author;
        private string _category;
        private string _commments;
        /// <summary>
        /// Element text for RSS, which leaves out any attributes such as url; set to null for Atom
        /// entries.
        /// </summary>
        private string _enclosure;
        private string _guid;
        /// <summary>
        /// DateTime(0) when the feed gives no date, which sorts after every dated item in the
        /// newest-first sort.
        /// </summary>
        private DateTime _publishDate;
        private string _source;

        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        public DateTime PublishDate
        {
            get { return _publishDate; }
            set { _publishDate = value; }
        }

        public string Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public string Enclosure
        {
            get { return _enclosure; }
            set { _enclosure = value; }
        }

        public string Commments
        {
            get { return _commments; }
            set { _commments = value; }
        }

        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public string Author
        {
            get { return _author; }
            set { _author = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Link
        {
            get { return _link; }
            set { _link = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

    }
}
