/*
 * Holds a single settable HtmlNode, exposed as ITitleTag.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class TitleTag : ITitleTag
    {
        public HtmlNode Node { get; set; }
    }
}
