using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// The position's sample content gives way to the rendering of the page's parts.
    /// </summary>
    public class PositionParser : ParserBase<IPosition>
    {
        public PositionParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(IPosition item)
        {
            ReplaceBetween(item.StartNode, item.EndNode, CodeNode(item.StartNode, Syntax.Write(Syntax.Call("Html.RenderPosition", Syntax.Str(item.Name)))));
            RemoveMarkers(item.StartNode, item.EndNode);
        }
    }
}
