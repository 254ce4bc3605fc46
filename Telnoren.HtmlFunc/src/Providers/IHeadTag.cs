namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// The head element.
    /// </summary>
    public interface IHeadTag : INode
    {
    }
}
