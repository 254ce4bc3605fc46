namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// The img element.
    /// </summary>
    public interface IImgTag : INode
    {
    }
}
