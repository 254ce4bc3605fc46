/*
 * Stores the region's html as a named block in the result, then either records a block position
 * for the page or swaps the region for a call that renders the block by name.
 */
using Telnoren.CMS.Sites.Models;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// The html becomes a block: in its position, or rendered where it stands.
    /// </summary>
    public class HtmlBlockPartParser : ParserBase<IHtmlBlockPart>
    {
        public HtmlBlockPartParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(IHtmlBlockPart item)
        {
            // StaticHtml drops the markers inside the region, when the setting removes markers,
            // before reading its html, so the stored body holds none of them.
            Result.HtmlBlocks.Add(new HtmlBlock() { Name = item.BlockName, Body = StaticHtml(item.StartNode, item.EndNode) });
            if (item.OwnerPosition != null)
                AddPosition(item, item.StartNode, new HtmlBlockPosition() { BlockName = item.BlockName });
            else
            {
                // The start marker stays in place as the anchor for the inserted code node until
                // RemoveMarkers runs next.
                ReplaceBetween(item.StartNode, item.EndNode, CodeNode(item.StartNode, Syntax.Write(Syntax.Call("Html.RenderHtmlBlock", Syntax.Str(item.BlockName)))));
                RemoveMarkers(item.StartNode, item.EndNode);
            }
        }
    }
}
