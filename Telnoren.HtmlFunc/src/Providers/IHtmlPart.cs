using Telnoren.HtmlFunc.Function;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A plain html region.
    /// </summary>
    public interface IHtmlPart : IPart, IFuncMarker
    {
    }
}
