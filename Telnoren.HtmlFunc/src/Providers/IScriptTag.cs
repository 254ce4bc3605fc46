namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// The script element.
    /// </summary>
    public interface IScriptTag : INode
    {
    }
}
