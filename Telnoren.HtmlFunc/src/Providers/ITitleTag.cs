namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// The title element.
    /// </summary>
    public interface ITitleTag : INode
    {
    }
}
