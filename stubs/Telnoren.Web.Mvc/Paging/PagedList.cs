// Stands in for the maker's Telnoren.Web.Mvc.Paging.PagedList<T>: one page of a list and its position.
using System;
using System.Collections.Generic;

namespace Telnoren.Web.Mvc.Paging
{
    public class PagedList<T> : List<T>
    {
        public PagedList(IEnumerable<T> items, int pageIndex, int pageSize, int totalItemCount)
            : base(items)
        {
            CurrentPageIndex = pageIndex;
            PageSize = pageSize;
            TotalItemCount = totalItemCount;
        }

        /// <summary>
        /// The page shown, counted from 1.
        /// </summary>
        public int CurrentPageIndex { get; private set; }

        public int PageSize { get; private set; }

        public int TotalItemCount { get; private set; }

        public int TotalPageCount
        {
            get { return (int)Math.Ceiling(TotalItemCount / (double)PageSize); }
        }
    }
}
