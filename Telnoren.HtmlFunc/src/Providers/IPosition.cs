using Telnoren.HtmlFunc.Function;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A named position holding page parts.
    /// </summary>
    public interface IPosition : IFuncMarker
    {
        string Name { get; set; }
        int ChildCount { get; set; }
    }
}
