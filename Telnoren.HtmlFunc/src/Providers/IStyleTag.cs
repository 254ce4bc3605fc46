/*
 * A node with a settable flag marking whether it is a link.
 */
namespace Telnoren.HtmlFunc.Providers
{
    public interface IStyleTag: INode
    {
        bool IsLink { get; set; }
    }
}
