/*
 * Settable holder pairing a name string with an HtmlDocument, exposed as ILayout.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class Layout : ILayout
    {
        public string Name { get; set; }

        public HtmlDocument Document { get; set; }
    }
}
