using Telnoren.CMS.Sites.Models;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// In a position the html becomes page content; elsewhere it stays in the layout.
    /// </summary>
    public class HtmlPartParser : ParserBase<IHtmlPart>
    {
        public HtmlPartParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(IHtmlPart item)
        {
            if (item.OwnerPosition != null)
                AddPosition(item, item.StartNode, new HtmlPosition() { Html = StaticHtml(item.StartNode, item.EndNode) });
            else
                RemoveMarkers(item.StartNode, item.EndNode);
        }
    }
}
