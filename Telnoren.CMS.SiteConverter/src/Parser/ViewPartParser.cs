/*
 * Handles each view part by passing the item and its ViewName, with a null third argument, to the
 * base class's AddView.
 */
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    public class ViewPartParser : ParserBase<IViewPart>
    {
        public ViewPartParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(IViewPart item)
        {
            AddView(item, item.ViewName, null);
        }
    }
}
