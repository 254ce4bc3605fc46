namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// An anchor element.
    /// </summary>
    public interface IAnchorTag : INode
    {
        string CustomType { get; set; }
    }
}
