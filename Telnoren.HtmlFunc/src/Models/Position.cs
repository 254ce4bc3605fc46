/*
 * Settable holder for a named position: an integer child count plus start and end HtmlNode
 * references.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class Position : IPosition, IFuncMarker
    {
        public string Name { get; set; }

        public int ChildCount { get; set; }

        public HtmlNode StartNode { get; set; }

        public HtmlNode EndNode { get; set; }
    }
}
