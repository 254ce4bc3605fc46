/*
 * A part, also a function marker, that carries a settable view name.
 */
namespace Telnoren.HtmlFunc.Providers
{
    public interface IViewPart:IPart, Function.IFuncMarker
    {
        string ViewName { get; set; }
    }
}
