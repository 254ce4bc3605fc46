using Telnoren.HtmlFunc.Function;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A named html block region.
    /// </summary>
    public interface IHtmlBlockPart : IPart, IFuncMarker
    {
        string BlockName { get; set; }
    }
}
