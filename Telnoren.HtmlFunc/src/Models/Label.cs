/*
 * Settable data holder pairing a string key with start and end HtmlNode references, under ILabel
 * and IFuncMarker.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class Label : ILabel, IFuncMarker
    {
        public string Key { get; set; }

        public HtmlNode StartNode { get; set; }

        public HtmlNode EndNode { get; set; }
    }
}
