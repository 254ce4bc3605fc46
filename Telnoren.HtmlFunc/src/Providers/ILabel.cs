using Telnoren.HtmlFunc.Function;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A text shown through a label key.
    /// </summary>
    public interface ILabel : IFuncMarker
    {
        string Key { get; set; }
    }
}
