using System;
using System.Linq;

namespace Telnoren.Commerce
{
    public static class PagerModelBuilder
    {
        /// <summary>
        /// A pager over the rows of the query for page pageIndex (from 1) of pageSize rows; the
        /// query is counted, not read.
        /// </summary>
        public static PagerModel BuildPagerModel<T>(IQueryable<T> query, string url, int pageIndex, int pageSize)
        {
            var count = query.Count();
            return new PagerModel
            {
                Url = url,
                CurrentPageIndex = pageIndex,
                PageSize = pageSize,
                RecordCount = count,
                PageCount = pageSize > 0 ? (int)Math.Ceiling(count / (double)pageSize) : 0
            };
        }
    }
}
