// Stands in for the maker's Telnoren.Web.Mvc.Paging ToPagedList extensions.
using System.Collections.Generic;
using System.Linq;

namespace Telnoren.Web.Mvc.Paging
{
    public static class PagingExtensions
    {
        /// <summary>
        /// Page <paramref name="pageIndex"/> (from 1) of <paramref name="pageSize"/> items; the count
        /// and the page are run as queries on the source.
        /// </summary>
        public static PagedList<T> ToPagedList<T>(this IQueryable<T> source, int pageIndex, int pageSize)
        {
            return new PagedList<T>(source.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList(), pageIndex, pageSize, source.Count());
        }

        public static PagedList<T> ToPagedList<T>(this IEnumerable<T> source, int pageIndex, int pageSize)
        {
            var all = source as ICollection<T> ?? source.ToList();
            return new PagedList<T>(all.Skip((pageIndex - 1) * pageSize).Take(pageSize), pageIndex, pageSize, all.Count);
        }
    }
}
