/*
 * Settable holder for a view name, an optional order, an owning IPosition and start and end
 * HtmlNode references.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class ViewPart : IViewPart, IFuncMarker
    {
        public string ViewName { get; set; }

        public int? Order { get; set; }

        public IPosition OwnerPosition { get; set; }

        public HtmlNode StartNode { get; set; }

        public HtmlNode EndNode { get; set; }
    }
}
