namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// The body element.
    /// </summary>
    public interface IBodyTag : INode
    {
    }
}
