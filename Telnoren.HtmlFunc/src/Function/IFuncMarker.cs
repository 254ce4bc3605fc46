using HtmlAgilityPack;

namespace Telnoren.HtmlFunc.Function
{
    /// <summary>
    /// A region bounded by an open and a close marker comment.
    /// </summary>
    public interface IFuncMarker
    {
        HtmlNode StartNode { get; set; }
        HtmlNode EndNode { get; set; }
    }
}
