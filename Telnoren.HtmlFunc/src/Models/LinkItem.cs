/*
 * Settable holder for a start and end HtmlNode pair, exposed as ILinkItem and IFuncMarker.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class LinkItem : ILinkItem, IFuncMarker
    {
        public HtmlNode StartNode { get; set; }
        public HtmlNode EndNode { get; set; }
    }
}
