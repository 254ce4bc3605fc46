using HtmlAgilityPack;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// A layout name with the page document it is made from.
    /// </summary>
    public interface ILayout
    {
        string Name { get; set; }
        HtmlDocument Document { get; set; }
    }
}
