using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A menu with its item, link and link text template.
    /// </summary>
    public interface IMenu : IFuncMarker
    {
        HtmlNode LinkStartNode { get; set; }
        HtmlNode LinkEndNode { get; set; }
        HtmlNode LinkTextStartNode { get; set; }
        HtmlNode LinkTextEndNode { get; set; }
        HtmlAttribute CurrentClassAttribute { get; set; }
        HtmlNode ItemStartNode { get; set; }
        HtmlNode ItemEndNode { get; set; }
    }
}
