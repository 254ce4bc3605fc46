using Telnoren.HtmlFunc.Function;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A link of a list item to the item's detail page.
    /// </summary>
    public interface ILinkItem : IFuncMarker
    {
    }
}
