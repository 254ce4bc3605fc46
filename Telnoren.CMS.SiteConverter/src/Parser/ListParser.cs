/*
 * Builds a list view: fields and item links become code against the loop variable, sample items
 * beside the template are removed, the template is wrapped in a loop over the folder's data in
 * ViewBag, and AddView stores the view with a list data rule.
 */
using System.IO;
using System.Linq;
using Telnoren.CMS.Sites.Models;
using Telnoren.HtmlFunc;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// The list becomes a view that repeats its item template for the contents of the folder,
    /// with the fields of each item, links to the item's detail page and, on the element with the
    /// editable attribute, the item's UUID.
    /// </summary>
    public class ListParser : ParserBase<IList>
    {
        public ListParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(IList item)
        {
            // ForEach below declares the variable "item", so fields, links and the UUID must use
            // this same reference; in NVelocity both sides give $item.
            var content = Syntax.Ref("item");
            ParseFields(item.FolderName, item.DataItems, content);
            foreach (var link in item.LinkItems)
            {
                string suffix;
                var anchor = AnalysisKit.RegionNodes(link.StartNode, link.EndNode).FirstOrDefault(o => o.Name == "a");
                // An absolute, root or script href gives null, and the anchor keeps its href.
                var path = anchor == null ? null : LocalPath(anchor.GetAttributeValue("href", string.Empty), out suffix);
                if (path != null && ParserUtility.IsHtmlFile(path))
                    anchor.SetAttributeValue("href", Code(Syntax.Write(Syntax.Call("Url.ContentUrl", Syntax.Str(Path.GetFileNameWithoutExtension(path)), content))));
                RemoveMarkers(link.StartNode, link.EndNode);
            }
            if (item.EditableAttribute != null)
            {
                var owner = item.EditableAttribute.OwnerNode;
                item.EditableAttribute.Remove();
                owner.SetAttributeValue("data-uuid", Code(Syntax.Write(Syntax.Field(content, "UUID"))));
            }
            // Without item markers the whole list region is the template, and no samples are
            // removed.
            var itemStartNode = item.ItemStartNode ?? item.StartNode;
            var itemEndNode = item.ItemEndNode ?? item.EndNode;
            if (item.ItemStartNode != null)
                RemoveSamples(itemStartNode, itemEndNode, item.StartNode, item.EndNode);
            // The loop opens right after the item start marker and closes right before the item
            // end marker, so only the nodes between them repeat.
            itemStartNode.ParentNode.InsertAfter(CodeNode(itemStartNode, Syntax.ForEach("item", Syntax.Member(Syntax.Ref("ViewBag"), item.FolderName))), itemStartNode);
            itemEndNode.ParentNode.InsertBefore(CodeNode(itemEndNode, Syntax.EndForEach()), itemEndNode);
            // OrderByDescending wins when set: with OrderBy "Date" and OrderByDescending "Title"
            // the sort field is Title, descending.
            AddView(item, item.ViewName ?? item.FolderName + "List", new DataRuleSetting()
            {
                DataName = item.FolderName,
                FolderName = item.FolderName,
                TakeOperation = TakeOperation.List,
                PageSize = item.PageSize ?? ParserSetting.DefaultPageSize,
                Top = item.TakeTop ?? ParserSetting.DefaultTakeTop,
                SortField = item.OrderByDescending ?? item.OrderBy,
                SortDescending = item.OrderByDescending != null
            });
        }
    }
}
