/*
 * Settable data holder for list settings: folder, paging and ordering values, an owning position,
 * and HtmlNode start and end pairs for the list and for its item.
 */
using System.Collections.Generic;
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class List : IList, IFuncMarker
    {
        /// <summary>
        /// Both collections start empty instead of null, so callers can add to them at once; the
        /// public setters can still replace them or set them to null.
        /// </summary>
        public List()
        {
            LinkItems = new List<ILinkItem>();
            DataItems = new List<IDataItem>();
        }

        public string FolderName { get; set; }
        public int? PageSize { get; set; }
        public int? TakeTop { get; set; }
        public string OrderBy { get; set; }
        public string OrderByDescending { get; set; }
        public HtmlAttribute EditableAttribute { get; set; }
        public IList<ILinkItem> LinkItems { get; set; }
        public IList<IDataItem> DataItems { get; set; }
        public string ViewName { get; set; }
        public int? Order { get; set; }
        public IPosition OwnerPosition { get; set; }
        public HtmlNode ItemStartNode { get; set; }
        public HtmlNode ItemEndNode { get; set; }
        public HtmlNode StartNode { get; set; }
        public HtmlNode EndNode { get; set; }
    }
}
