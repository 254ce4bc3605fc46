using System.Linq;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// A label is written by its key, with the html between the markers as default text.
    /// </summary>
    public class LabelParser : ParserBase<ILabel>
    {
        public LabelParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(ILabel item)
        {
            var text = string.Concat(Between(item.StartNode, item.EndNode).Select(o => o.OuterHtml)).Trim();
            ReplaceBetween(item.StartNode, item.EndNode, CodeNode(item.StartNode, Syntax.Write(Syntax.Call("Html.SiteLabel", Syntax.Str(item.Key), Syntax.Str(text)))));
            RemoveMarkers(item.StartNode, item.EndNode);
        }
    }
}
