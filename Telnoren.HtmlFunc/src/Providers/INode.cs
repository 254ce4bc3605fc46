using HtmlAgilityPack;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// An element of the page.
    /// </summary>
    public interface INode
    {
        HtmlNode Node { get; set; }
    }
}
