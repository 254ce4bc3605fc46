namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// The html element.
    /// </summary>
    public interface IHtmlTag : INode
    {
    }
}
