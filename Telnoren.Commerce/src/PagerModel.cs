/*
 * Builds the link list for a page navigator from a base URL and the current paging state. Each
 * enumeration of PagerModel rebuilds the list from the current property values, so the links
 * reflect any later property changes. The list holds an optional previous link, one link for each
 * page from 1 to PageCount, and an optional next link. PagerItem carries each link's text, URL and
 * selected flag. Url must be set before enumerating.
 */
using System;
using System.Collections.Generic;

namespace Telnoren.Commerce
{
    public class PagerModel : IEnumerable<PagerItem>
    {
        public string Url { get; set; }

        public Int32 PageCount { get; set; }

        /// <summary>
        /// One-based: HasPrev treats page 1 as the first page, and BuildItems numbers pages from 1.
        /// </summary>
        public Int32 CurrentPageIndex { get; set; }

        public Int32 PageSize { get; set; }

        public Int32 RecordCount { get; set; }

        public Boolean HasPrev
        {
            get
            {
                return this.CurrentPageIndex > 1;
            }
        }

        public Boolean HasNext
        {
            get
            {
                return this.CurrentPageIndex < this.PageCount;
            }
        }

        public IEnumerator<PagerItem> GetEnumerator()
        {
            return this.BuildItems().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.BuildItems().GetEnumerator();
        }

        private List<PagerItem> BuildItems()
        {
            // Joins the paging query with & when Url already has a query string and with ?
            // otherwise. For example, "/list?c=2" with PageSize 10 gives
            // "/list?c=2&page={0}&pagesize=10", and each item fills in {0}.
            String pageTempUrl = this.Url.IndexOf("?") > -1 ?
                this.Url + "&page={0}&pagesize=" + this.PageSize.ToString() :
                this.Url + "?page={0}&pagesize=" + this.PageSize.ToString();

            List<PagerItem> pagerItems = new List<PagerItem>();
            // With one page or fewer, the list comes back empty.
            if (this.PageCount > 1)
            {
                if (this.HasPrev)
                {
                    pagerItems.Add(new PagerItem
                    {
                        Url = String.Format(pageTempUrl, this.CurrentPageIndex - 1),
                        Selected = false,
                        Text = "<"
                    });
                }
                // Example: PageCount 3 and CurrentPageIndex 2 give "<", "1", "2" (selected), "3"
                // and ">".
                for (int p = 1; p < this.PageCount + 1; p++)
                {
                    pagerItems.Add(new PagerItem
                    {
                        Url = String.Format(pageTempUrl, p),
                        Selected = this.CurrentPageIndex == p,
                        Text = p.ToString()
                    });
                }
                if (this.HasNext)
                {
                    pagerItems.Add(new PagerItem
                    {
                        Url = String.Format(pageTempUrl, this.CurrentPageIndex + 1),
                        Selected = false,
                        Text = ">"
                    });
                }
            }
            return pagerItems;
        }
    }

    public class PagerItem
    {
        public Boolean Selected { get; set; }

        public String Text { get; set; }

        public String Url { get; set; }
    }
}
