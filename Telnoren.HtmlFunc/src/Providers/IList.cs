using System.Collections.Generic;
using HtmlAgilityPack;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A view repeating its item template for the content items of a folder.
    /// </summary>
    public interface IList : IDetail
    {
        int? PageSize { get; set; }
        int? TakeTop { get; set; }
        string OrderBy { get; set; }
        string OrderByDescending { get; set; }
        HtmlAttribute EditableAttribute { get; set; }
        IList<ILinkItem> LinkItems { get; set; }
        HtmlNode ItemStartNode { get; set; }
        HtmlNode ItemEndNode { get; set; }
    }
}
