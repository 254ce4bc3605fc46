namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// The meta element.
    /// </summary>
    public interface IMetaTag : INode
    {
    }
}
