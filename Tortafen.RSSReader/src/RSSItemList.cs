using System;
using System.Collections;
using System.Collections.Generic;

namespace Tortafen.RSSReader
{
    // sort items by publish date DESC:
    public class RSSItemListComparer : IComparer<RSSItem>
    {
        /// <summary>
        /// Sorts newest first by returning the inverse of the usual order. Both arguments must be
        /// non-null, because PublishDate is read without a check.
        /// </summary>
        public int Compare(RSSItem x, RSSItem y)
        {
            if (x.PublishDate < y.PublishDate)
            {
                return 1;
            }

            if (x.PublishDate > y.PublishDate)
            {
                return -1;
            }

            // datetimes are the same:
            return 0;
        }
    }

    // list class
    // usage:
    //  RSSItemList list = new RSSItemList();
    //  list.SortByDate();
    public class RSSItemList : List<RSSItem>
    {
        /// <summary>
        /// List.Sort is not stable, so items with equal dates may change order. Items with no date
        /// carry DateTime(0) and end up last.
        /// </summary>
        public void SortByDate()
        {
            this.Sort(new RSSItemListComparer());
        }
    }
}
