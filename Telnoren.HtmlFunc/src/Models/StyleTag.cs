/*
 * Holds an HtmlNode and an IsLink flag, exposed as IStyleTag.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class StyleTag : IStyleTag
    {
        public bool IsLink { get; set; }

        public HtmlNode Node { get; set; }
    }
}
