using Telnoren.HtmlFunc.Function;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A named page kept inside another page's file.
    /// </summary>
    public interface IInnerPage : IFuncMarker
    {
        string Name { get; set; }
    }
}
