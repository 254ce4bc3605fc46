/*
 * Turns a menu region into a loop over Html.MenuItems: the template's first anchor gets the item
 * url, the link text region the item text, and the class attribute a conditional current class;
 * sample siblings are removed and every menu marker is dropped.
 */
using System.Linq;
using Telnoren.HtmlFunc;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// The item template is repeated for each menu item, with the item's url, text and, when it
    /// is the current page, the current class.
    /// </summary>
    public class MenuParser : ParserBase<IMenu>
    {
        public MenuParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(IMenu item)
        {
            var menuItem = Syntax.Ref("menuItem");
            // Without item markers no loop is built, and only the markers are removed.
            if (item.ItemStartNode != null)
            {
                if (item.LinkStartNode != null)
                {
                    var anchor = AnalysisKit.RegionNodes(item.LinkStartNode, item.LinkEndNode).FirstOrDefault(o => o.Name == "a");
                    if (anchor != null)
                        anchor.SetAttributeValue("href", Code(Syntax.Write(Syntax.Member(menuItem, "Url"))));
                }
                if (item.LinkTextStartNode != null)
                    ReplaceBetween(item.LinkTextStartNode, item.LinkTextEndNode, CodeNode(item.LinkTextStartNode, Syntax.Write(Syntax.Member(menuItem, "Text"))));
                if (item.CurrentClassAttribute != null)
                {
                    var current = Marker(item.StartNode).TryGetParameter("Current");
                    // The current class leaves the static list and comes back only through code:
                    // "nav active" with Current "active" becomes "nav" plus code that writes
                    // "active" when IsCurrent.
                    var classes = item.CurrentClassAttribute.Value.Split(' ').Where(o => o.Length > 0 && o != current).ToList();
                    classes.Add(Code(Syntax.WriteIf(Syntax.Member(menuItem, "IsCurrent"), current)));
                    item.CurrentClassAttribute.Value = string.Join(" ", classes);
                }
                RemoveSamples(item.ItemStartNode, item.ItemEndNode, item.StartNode, item.EndNode);
                item.ItemStartNode.ParentNode.InsertAfter(CodeNode(item.StartNode, Syntax.ForEach("menuItem", Syntax.Call("Html.MenuItems"))), item.ItemStartNode);
                item.ItemEndNode.ParentNode.InsertBefore(CodeNode(item.StartNode, Syntax.EndForEach()), item.ItemEndNode);
            }
            // RemoveMarkers skips null nodes, so optional markers that were not found can be
            // passed as they are.
            RemoveMarkers(item.StartNode, item.EndNode, item.ItemStartNode, item.ItemEndNode, item.LinkStartNode, item.LinkEndNode, item.LinkTextStartNode, item.LinkTextEndNode);
        }
    }
}
