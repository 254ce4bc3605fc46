/*
 * Reads a page's HTML with HtmlAgilityPack and turns its marker comments into the models of an
 * IAnalyseResult. Analyse runs in fixed steps: it reads every comment into a FuncComment, pairs
 * each open marker with a close among the same siblings, then walks the markers in document order
 * with a stack of open regions. Each region is checked by CheckNesting and built by Build on open,
 * and finished by Close on close. After the walk it applies the setting markers, makes the layout,
 * and collects ordinary tags, skipping nodes that Close recorded for fields and links. AnalysePage
 * splits a page holding InnerPage regions into several analyses by blanking regions with Cut.
 * Every check goes through Try, so AnalysisSetting.ThrowAnalysisExceptions decides whether a bad
 * marker stops the analysis or is only dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Exceptions;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc
{
    /// <summary>
    /// Reads the marker comments of a page into the Models. Errors raise the exceptions of
    /// Telnoren.HtmlFunc.Exceptions, or skip the bad marker when
    /// AnalysisSetting.ThrowAnalysisExceptions is off.
    /// </summary>
    public static class AnalysisKit
    {
        /// <summary>
        /// Region kinds that count as parts: only these get Order and OwnerPosition in Build, and
        /// only these may stand directly in a Position.
        /// </summary>
        private static readonly FuncType[] Parts = { FuncType.Html, FuncType.HtmlBlock, FuncType.View, FuncType.List, FuncType.Detail };
        /// <summary>
        /// What may stand at the top of a page or directly in an inner page: the parts, the single
        /// setting markers, and Position, Menu, Label and InnerPage. Item, Field, Link and LinkText
        /// are left out, so they are refused there.
        /// </summary>
        private static readonly FuncType[] PageKinds = Parts.Concat(FuncComment.SingleTypes)
            .Concat(new[] { FuncType.Position, FuncType.Menu, FuncType.Label, FuncType.InnerPage }).ToArray();
        /// <summary>
        /// Accepted values of a Field's Control parameter, matched ignoring case; the stored value
        /// takes the casing from this array, so "textbox" is stored as "TextBox".
        /// </summary>
        private static readonly string[] ControlTypes = { "Date", "File", "TextBox", "TextArea", "Tinymce" };

        /// <summary>
        /// One open marker paired with its close, and the region that holds it.
        /// </summary>
        private class FuncRegion
        {
            public FuncComment Open;
            public FuncComment Close;
            /// <summary>
            /// Nearest enclosing region that is not Custom, set when the region is pushed; null at
            /// the top of the page.
            /// </summary>
            public FuncRegion Container;
            /// <summary>
            /// The model built for the region. Item and Link regions take their container's menu or
            /// list here, so markers nested deeper still reach that menu or list.
            /// </summary>
            public object Model;
        }

        /// <summary>
        /// Returns one result for the page and one for each InnerPage region in it. The page itself
        /// is analysed without its InnerPage regions; each inner page is analysed without the
        /// others (isInnerPage true), takes its Name and lets its own settings win.
        /// </summary>
        public static IEnumerable<IAnalyseResult> AnalysePage(string fileName, string html, bool isInnerPage)
        {
            // The inner pages found by the analyses of cut html are not needed, so they go into
            // ignored.
            List<IInnerPage> innerPages, ignored;
            // The first analysis covers the whole html and finds the inner pages. Its own result
            // is returned only when nothing is to be split.
            var result = Analyse(fileName, html, isInnerPage, out innerPages);
            if (isInnerPage || innerPages.Count == 0)
                return new[] { result };
            var results = new List<IAnalyseResult>();
            // The page around the inner pages, with all of them blanked. No InnerPage region is
            // left, so its Name stays the file name.
            results.Add(Analyse(fileName, Cut(html, innerPages, null), true, out ignored));
            foreach (var innerPage in innerPages)
            {
                // Only the kept InnerPage region is left in this html. It becomes pages[0] in
                // Analyse and gives the result its Name.
                results.Add(Analyse(fileName, Cut(html, innerPages, innerPage), true, out ignored));
            }
            return results;
        }

        /// <summary>
        /// Cuts the InnerPage regions other than keep out of the html, leaving their line breaks
        /// so that lines and columns of later markers stay the same.
        /// </summary>
        private static string Cut(string html, IList<IInnerPage> innerPages, IInnerPage keep)
        {
            // Cuts from the last region to the first. Each cut shortens the html, so cutting in
            // this order keeps the original StreamPositions valid for the regions still to be cut.
            foreach (var page in innerPages.Where(o => o != keep).OrderByDescending(o => o.StartNode.StreamPosition))
            {
                var start = page.StartNode.StreamPosition;
                // The end includes the close marker itself, so both markers go out with the
                // region.
                var end = page.EndNode.StreamPosition + page.EndNode.OuterHtml.Length;
                // For example, "<!--a-->\nX\n<!--b-->" becomes "\n\n", and the markers after it
                // keep their line numbers.
                html = html.Substring(0, start) + Regex.Replace(html.Substring(start, end - start), @"[^\n]", "") + html.Substring(end);
            }
            return html;
        }

        private static T New<T>()
        {
            // Model objects come from the provider factory, which decides their concrete types.
            return Provider.Factory.GetProvider<T>();
        }

        /// <summary>
        /// Runs one step; an analysis error is thrown on, or, with ThrowAnalysisExceptions off,
        /// makes the step report false.
        /// </summary>
        private static bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (BaseException)
            {
                // Only BaseException is handled here; any other exception passes through whatever
                // the setting says.
                if (AnalysisSetting.ThrowAnalysisExceptions)
                    throw;
                return false;
            }
        }

        private static IAnalyseResult Analyse(string fileName, string html, bool isInnerPage, out List<IInnerPage> innerPages)
        {
            var document = new HtmlDocument();
            document.LoadHtml(html);
            var result = New<IAnalyseResult>();
            var pages = new List<IInnerPage>();
            // The out list is the same list that Build fills, so the caller sees the inner pages
            // found during the walk.
            innerPages = pages;
            // The default name is the file name without its extension, for example "about.html"
            // gives "about".
            result.PageSetting.Name = Path.GetFileNameWithoutExtension(fileName);

            // Read the marker comments, then pair each open marker with its close among the same
            // siblings.
            var markers = new List<FuncComment>();
            // Comments are read in document order. A null from FuncComment.Read means the comment
            // is not a marker, and a marker that fails to read is left out.
            foreach (var node in document.DocumentNode.Descendants().OfType<HtmlCommentNode>().ToList())
            {
                Try(() => { var marker = FuncComment.Read(fileName, node); if (marker != null) markers.Add(marker); });
            }
            var regions = new Dictionary<FuncComment, FuncRegion>();
            var open = new List<FuncRegion>();
            // Single markers have no close, so they take no part in the pairing.
            foreach (var marker in markers.Where(o => !o.IsSingle))
            {
                if (!marker.IsClose)
                {
                    open.Add(new FuncRegion() { Open = marker });
                    continue;
                }
                // A close pairs with the latest open of its own type. For example, with List then
                // Item open, a List close finds index 0; the Item above it is reported unclosed
                // and dropped.
                var index = open.FindLastIndex(o => o.Open.Type == marker.Type);
                if (index < 0)
                {
                    // A close with no open of its type is reported and then skipped.
                    Try(() => { throw new FuncCommentNodeException(fileName, marker.Node); });
                    continue;
                }
                foreach (var unclosed in open.Skip(index + 1).ToList())
                {
                    Try(() => { throw new CloseMissingException(fileName, unclosed.Open.Node); });
                }
                var region = open[index];
                // Removes the matched open and every unclosed open above it from the list.
                open.RemoveRange(index, open.Count - index);
                region.Close = marker;
                // A pair is kept only when both markers share a parent. Otherwise the open is
                // reported as unclosed, and neither marker gets an entry, so the walk skips both.
                if (Try(() => { if (marker.Node.ParentNode != region.Open.Node.ParentNode) throw new CloseMissingException(fileName, region.Open.Node); }))
                {
                    // Both markers map to the region, so the walk can find it from either one.
                    regions[region.Open] = region;
                    regions[marker] = region;
                }
            }
            // Opens still waiting at the end of the page never got a close.
            foreach (var unclosed in open)
            {
                Try(() => { throw new CloseMissingException(fileName, unclosed.Open.Node); });
            }

            // Walk the markers in document order, check what each may hold and build the models.
            var stack = new Stack<FuncRegion>();
            // Each setting marker is stored with a flag saying whether it lies inside an InnerPage
            // region.
            var settings = new List<KeyValuePair<FuncComment, bool>>();
            // Nodes inside Field and inside Link regions, filled by Close and read by CollectTags.
            var fieldNodes = new HashSet<HtmlNode>();
            var linkNodes = new HashSet<HtmlNode>();
            foreach (var marker in markers)
            {
                FuncRegion region = null;
                // Markers whose pairing failed have no region and are skipped, both open and
                // close.
                if (!marker.IsSingle && !regions.TryGetValue(marker, out region))
                    continue;
                if (marker.IsClose)
                {
                    // Pops only when the top of the stack is this region. A region whose open
                    // failed to build was never pushed, so its close is ignored.
                    if (stack.Count > 0 && stack.Peek() == region)
                        Try(() => Close(fileName, stack.Pop(), fieldNodes, linkNodes));
                    continue;
                }
                // The stack enumerates from its top, so this is the innermost region that is not
                // Custom. Custom regions are passed over, so they do not change what their
                // contents may hold.
                var container = stack.FirstOrDefault(o => o.Open.Type != FuncType.Custom);
                var built = Try(() =>
                {
                    // Nesting is checked before building, so a misplaced marker builds nothing.
                    CheckNesting(fileName, marker, container);
                    if (marker.IsSingle)
                        settings.Add(new KeyValuePair<FuncComment, bool>(marker, stack.Any(o => o.Open.Type == FuncType.InnerPage)));
                    else
                        Build(fileName, region, container, result, pages);
                });
                // Single markers and failed regions are not pushed. The children of a failed
                // region are then checked against the region around it.
                if (built && region != null)
                {
                    region.Container = container;
                    stack.Push(region);
                }
            }

            // Settings inside the inner page win over those of the page around it.
            foreach (var setting in settings.OrderBy(o => o.Value))
            {
                Try(() => ApplySetting(fileName, setting.Key, result.PageSetting));
            }
            if (isInnerPage && pages.Count > 0)
                result.PageSetting.Name = pages[0].Name;

            var layout = New<ILayout>();
            // Without a Layout setting, the layout takes the page name.
            layout.Name = result.PageSetting.Layout ?? result.PageSetting.Name;
            layout.Document = document;
            result.Layout = layout;
            // Runs after the walk, when every Close has already filled fieldNodes and linkNodes.
            CollectTags(document, result, fieldNodes, linkNodes);
            return result;
        }

        private static void CheckNesting(string fileName, FuncComment marker, FuncRegion container)
        {
            FuncType[] allowed;
            // Type of the region around the container, which tells an Item of a Menu from an Item
            // of a List.
            var owner = container == null ? (FuncType?)null : container.Container == null ? (FuncType?)null : container.Container.Open.Type;
            switch (container == null ? (FuncType?)null : container.Open.Type)
            {
                case null:
                    allowed = PageKinds;
                    break;
                case FuncType.InnerPage:
                    allowed = PageKinds.Where(o => o != FuncType.InnerPage).ToArray();
                    break;
                case FuncType.Position:
                    allowed = Parts;
                    break;
                case FuncType.View:
                    allowed = new[] { FuncType.Menu, FuncType.Label };
                    break;
                case FuncType.List:
                    allowed = new[] { FuncType.Item, FuncType.Label };
                    break;
                case FuncType.Detail:
                    allowed = new[] { FuncType.Field, FuncType.Label };
                    break;
                case FuncType.Menu:
                    allowed = new[] { FuncType.Item };
                    break;
                case FuncType.Item:
                    // An Item of a Menu may hold only its Link; an Item of a List may hold fields,
                    // links and labels.
                    allowed = owner == FuncType.Menu ? new[] { FuncType.Link } : new[] { FuncType.Field, FuncType.Link, FuncType.Label };
                    break;
                case FuncType.Link:
                    // Only a Link in a Menu's Item may hold LinkText. When owner is Item, that
                    // Item could only be placed in a Menu or a List, so
                    // container.Container.Container is not null here.
                    allowed = owner == FuncType.Item && container.Container.Container.Open.Type == FuncType.Menu
                        ? new[] { FuncType.LinkText } : new[] { FuncType.Field, FuncType.Label };
                    break;
                default:
                    // Html, HtmlBlock, Field, Label, LinkText and Custom regions hold nothing but
                    // Custom markers.
                    allowed = new FuncType[0];
                    break;
            }
            // Custom markers are allowed in any region.
            if (marker.Type == FuncType.Custom || allowed.Contains(marker.Type))
                return;
            // Item, Field, Link and LinkText have no meaning outside their container.
            if (container == null)
                throw new FuncCommentNodeException(fileName, marker.Node);
            // The exception names both the misplaced marker and the region that refused it.
            throw new FuncNestingErrorException(fileName, marker.Node, container.Open.Node);
        }

        private static string Required(string fileName, FuncComment marker, string key)
        {
            // A missing parameter and an empty one are both reported as empty.
            var value = marker.TryGetParameter(key);
            if (string.IsNullOrEmpty(value))
                throw new ParameterEmptyException(fileName, marker.Node, key);
            return value;
        }

        private static int? ToInt(string fileName, FuncComment marker, string key)
        {
            int value;
            var text = marker.TryGetParameter(key);
            // An absent parameter gives null. A present value that does not parse, including "",
            // is an error.
            if (text == null)
                return null;
            if (!int.TryParse(text, out value))
                throw new FuncCommentNodeException(fileName, marker.Node);
            return value;
        }

        private static bool? ToBool(string fileName, FuncComment marker, string key)
        {
            bool value;
            var text = marker.TryGetParameter(key);
            if (text == null)
                return null;
            if (!bool.TryParse(text, out value))
                throw new FuncCommentNodeException(fileName, marker.Node);
            return value;
        }

        private static void Build(string fileName, FuncRegion region, FuncRegion container, IAnalyseResult result, IList<IInnerPage> innerPages)
        {
            var marker = region.Open;
            var startNode = marker.Node;
            var endNode = region.Close.Node;
            // Set only when the region is a direct part of a Position; Build uses it as the part's
            // OwnerPosition.
            var position = container == null ? null : container.Model as IPosition;
            IPart part = null;
            switch (marker.Type)
            {
                case FuncType.Position:
                    var name = Required(fileName, marker, "Name");
                    // Names are unique within the page and within each inner page (which holds the
                    // page around it too), so only a position inside another inner page may share it.
                    var page = container == null ? null : container.Open.Node;
                    // An existing position with the same name, ignoring case, clashes unless the
                    // new one is in an inner page and the old one lies inside a different inner
                    // page. For example, "Main" in inner pages A and B is allowed, but "Main" at
                    // the top and "Main" in A clash.
                    if (result.Positions.Any(o => o.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && !(page != null && innerPages.Any(p => p.StartNode != page
                        && p.StartNode.StreamPosition < o.StartNode.StreamPosition && o.StartNode.StreamPosition < p.EndNode.StreamPosition))))
                        throw new ParameterValueExistingException(fileName, marker.Node, "Name", name);
                    var newPosition = New<IPosition>();
                    newPosition.Name = name;
                    newPosition.StartNode = startNode;
                    newPosition.EndNode = endNode;
                    result.Positions.Add(newPosition);
                    region.Model = newPosition;
                    break;
                case FuncType.Html:
                    var htmlPart = New<IHtmlPart>();
                    htmlPart.StartNode = startNode;
                    htmlPart.EndNode = endNode;
                    result.HtmlParts.Add(htmlPart);
                    part = htmlPart;
                    break;
                case FuncType.HtmlBlock:
                    var block = New<IHtmlBlockPart>();
                    block.BlockName = Required(fileName, marker, "Name");
                    block.StartNode = startNode;
                    block.EndNode = endNode;
                    result.HtmlBlocks.Add(block);
                    part = block;
                    break;
                case FuncType.View:
                    var view = New<IViewPart>();
                    view.ViewName = Required(fileName, marker, "Name");
                    view.StartNode = startNode;
                    view.EndNode = endNode;
                    result.ViewParts.Add(view);
                    part = view;
                    break;
                case FuncType.List:
                case FuncType.Detail:
                    // A list is handled as a detail with extra paging and ordering, so both share
                    // the folder, view and node settings.
                    var detail = marker.Type == FuncType.List ? New<Providers.IList>() : New<IDetail>();
                    detail.FolderName = Required(fileName, marker, "Folder");
                    detail.ViewName = marker.TryGetParameter("View");
                    detail.StartNode = startNode;
                    detail.EndNode = endNode;
                    var list = detail as Providers.IList;
                    if (list != null)
                    {
                        // PageSize and Top stay null when the marker leaves them out, and fail
                        // when they are not whole numbers.
                        list.PageSize = ToInt(fileName, marker, "PageSize");
                        list.TakeTop = ToInt(fileName, marker, "Top");
                        list.OrderBy = marker.TryGetParameter("OrderBy");
                        list.OrderByDescending = marker.TryGetParameter("OrderByDescending");
                        result.Lists.Add(list);
                    }
                    else
                        result.Details.Add(detail);
                    part = detail;
                    break;
                case FuncType.Item:
                    var menuOrList = container.Model;
                    // A menu or list takes one Item template; a second Item is reported as a
                    // nesting error.
                    if ((menuOrList is IMenu ? ((IMenu)menuOrList).ItemStartNode : ((Providers.IList)menuOrList).ItemStartNode) != null)
                        throw new FuncNestingErrorException(fileName, marker.Node, container.Open.Node);
                    if (menuOrList is IMenu)
                    {
                        ((IMenu)menuOrList).ItemStartNode = startNode;
                        ((IMenu)menuOrList).ItemEndNode = endNode;
                    }
                    else
                    {
                        ((Providers.IList)menuOrList).ItemStartNode = startNode;
                        ((Providers.IList)menuOrList).ItemEndNode = endNode;
                    }
                    // The Item region carries its owner's model, so a Link or Field inside it
                    // reaches the menu or list.
                    region.Model = menuOrList;
                    break;
                case FuncType.Link:
                    // A menu has one link template, but a list can collect any number of link
                    // items.
                    var menu = container.Model as IMenu;
                    if (menu != null)
                    {
                        if (menu.LinkStartNode != null)
                            throw new FuncNestingErrorException(fileName, marker.Node, container.Open.Node);
                        menu.LinkStartNode = startNode;
                        menu.LinkEndNode = endNode;
                    }
                    else
                    {
                        var link = New<ILinkItem>();
                        link.StartNode = startNode;
                        link.EndNode = endNode;
                        ((Providers.IList)container.Model).LinkItems.Add(link);
                    }
                    // The Link region carries its container's model, so a Field inside it reaches
                    // the list.
                    region.Model = container.Model;
                    break;
                case FuncType.LinkText:
                    // CheckNesting allows LinkText only in a Link of a Menu's Item, whose model is
                    // the menu, so the cast holds.
                    var linkMenu = (IMenu)container.Model;
                    if (linkMenu.LinkTextStartNode != null)
                        throw new FuncNestingErrorException(fileName, marker.Node, container.Open.Node);
                    linkMenu.LinkTextStartNode = startNode;
                    linkMenu.LinkTextEndNode = endNode;
                    break;
                case FuncType.Field:
                    // A Field sits in a Detail, a List's Item or a List's Link, and each of these
                    // carries a detail or list model.
                    var owner = (IDetail)container.Model;
                    var column = Required(fileName, marker, "Column");
                    // Column names are unique within one detail or list, ignoring case.
                    if (owner.DataItems.Any(o => o.ColumnName.Equals(column, StringComparison.OrdinalIgnoreCase)))
                        throw new ParameterValueExistingException(fileName, marker.Node, "Column", column);
                    var controlType = marker.TryGetParameter("Control");
                    if (controlType != null && !ControlTypes.Contains(controlType, StringComparer.OrdinalIgnoreCase))
                        throw new ControlNotSupportException(fileName, marker.Node, controlType);
                    var dataItem = New<IDataItem>();
                    dataItem.ColumnName = column;
                    dataItem.ControlType = controlType == null ? null : ControlTypes.First(o => o.Equals(controlType, StringComparison.OrdinalIgnoreCase));
                    dataItem.ShowInGrid = ToBool(fileName, marker, "ShowInGrid");
                    dataItem.Order = ToInt(fileName, marker, "Order");
                    dataItem.StartNode = startNode;
                    dataItem.EndNode = endNode;
                    owner.DataItems.Add(dataItem);
                    break;
                case FuncType.Menu:
                    var newMenu = New<IMenu>();
                    newMenu.StartNode = startNode;
                    newMenu.EndNode = endNode;
                    result.Menus.Add(newMenu);
                    region.Model = newMenu;
                    break;
                case FuncType.Label:
                    var label = New<ILabel>();
                    label.Key = Required(fileName, marker, "Key");
                    label.StartNode = startNode;
                    label.EndNode = endNode;
                    result.Labels.Add(label);
                    break;
                case FuncType.Custom:
                    var custom = New<ICustom>();
                    custom.NativeParameters = marker.Parameters;
                    custom.StartNode = startNode;
                    custom.EndNode = endNode;
                    result.Customs.Add(custom);
                    break;
                case FuncType.InnerPage:
                    var pageName = Required(fileName, marker, "Name");
                    if (innerPages.Any(o => o.Name.Equals(pageName, StringComparison.OrdinalIgnoreCase)))
                        throw new ParameterValueExistingException(fileName, marker.Node, "Name", pageName);
                    var innerPage = New<IInnerPage>();
                    innerPage.Name = pageName;
                    innerPage.StartNode = startNode;
                    innerPage.EndNode = endNode;
                    innerPages.Add(innerPage);
                    break;
                default:
                    throw new FuncNotSupportException(marker.Type);
            }
            // Only Html, HtmlBlock, View, List and Detail set part. ChildCount counts the parts
            // placed directly in a position.
            if (part != null)
            {
                part.Order = ToInt(fileName, marker, "Order");
                part.OwnerPosition = position;
                if (position != null)
                    position.ChildCount++;
                region.Model = part;
            }
        }

        /// <summary>
        /// Runs when a region closes: records the nodes of fields and links, and finds a menu's
        /// current class and a list's editable attribute in the item template.
        /// </summary>
        private static void Close(string fileName, FuncRegion region, HashSet<HtmlNode> fieldNodes, HashSet<HtmlNode> linkNodes)
        {
            // The nodes between the markers, collected once and then used per region type.
            var nodes = RegionNodes(region.Open.Node, region.Close.Node);
            switch (region.Open.Type)
            {
                case FuncType.Field:
                    fieldNodes.UnionWith(nodes);
                    break;
                case FuncType.Link:
                    linkNodes.UnionWith(nodes);
                    break;
                case FuncType.Menu:
                    var menu = (IMenu)region.Model;
                    var current = region.Open.TryGetParameter("Current");
                    // Takes the first class attribute in the item template that holds Current as a
                    // whole class. With Current="active", class="nav active" matches but
                    // class="inactive" does not.
                    if (!string.IsNullOrEmpty(current) && menu.ItemStartNode != null)
                        menu.CurrentClassAttribute = RegionNodes(menu.ItemStartNode, menu.ItemEndNode)
                            .Select(o => o.Attributes["class"])
                            .FirstOrDefault(o => o != null && o.Value.Split(' ').Contains(current));
                    break;
                case FuncType.List:
                    var list = (Providers.IList)region.Model;
                    // Reads the editable attribute from the item template, or from the whole list
                    // region when the list has no Item.
                    list.EditableAttribute = (list.ItemStartNode == null ? nodes : RegionNodes(list.ItemStartNode, list.ItemEndNode))
                        .Select(o => o.Attributes["editable"]).FirstOrDefault(o => o != null);
                    break;
            }
        }

        /// <summary>
        /// The nodes between two sibling markers, with all their descendants.
        /// </summary>
        public static IEnumerable<HtmlNode> RegionNodes(HtmlNode startNode, HtmlNode endNode)
        {
            var nodes = new List<HtmlNode>();
            // Walks the siblings after startNode until endNode, adding each one's descendants too.
            // Paired regions share a parent, so endNode is reached.
            for (var node = startNode.NextSibling; node != null && node != endNode; node = node.NextSibling)
            {
                nodes.Add(node);
                nodes.AddRange(node.Descendants());
            }
            return nodes;
        }

        private static void ApplySetting(string fileName, FuncComment marker, IPageSetting setting)
        {
            switch (marker.Type)
            {
                case FuncType.Title:
                    setting.Title = Required(fileName, marker, "Value");
                    setting.TitleFuncNode = marker.Node;
                    break;
                case FuncType.Layout:
                    setting.Layout = Required(fileName, marker, "Name");
                    setting.LayoutFuncNode = marker.Node;
                    break;
                case FuncType.Parent:
                    setting.Parent = Required(fileName, marker, "Name");
                    setting.ParentFuncNode = marker.Node;
                    break;
                case FuncType.HomePage:
                    // Required runs first, so an empty value is reported as a missing parameter
                    // before the value is parsed.
                    Required(fileName, marker, "Value");
                    setting.HomePage = ToBool(fileName, marker, "Value");
                    setting.HomePageFuncNode = marker.Node;
                    break;
                case FuncType.ShowMenu:
                    Required(fileName, marker, "Value");
                    setting.ShowMenu = ToBool(fileName, marker, "Value");
                    setting.ShowMenuFuncNode = marker.Node;
                    break;
                case FuncType.MenuIndex:
                    Required(fileName, marker, "Value");
                    setting.MenuIndex = ToInt(fileName, marker, "Value");
                    setting.MenuIndexFuncNode = marker.Node;
                    break;
                default:
                    throw new FuncNotSupportException(marker.Type);
            }
        }

        private static void CollectTags(HtmlDocument document, IAnalyseResult result, HashSet<HtmlNode> fieldNodes, HashSet<HtmlNode> linkNodes)
        {
            // Images and anchors inside a field or a link are the parsers' of those markers.
            foreach (var node in document.DocumentNode.Descendants().Where(o => o.NodeType == HtmlNodeType.Element).ToList())
            {
                switch (node.Name)
                {
                    case "html":
                        // Only the first html, head, title and body element is kept; later ones
                        // are ignored.
                        if (result.HtmlTag == null) { result.HtmlTag = New<IHtmlTag>(); result.HtmlTag.Node = node; }
                        break;
                    case "head":
                        if (result.HeadTag == null) { result.HeadTag = New<IHeadTag>(); result.HeadTag.Node = node; }
                        break;
                    case "title":
                        if (result.TitleTag == null) { result.TitleTag = New<ITitleTag>(); result.TitleTag.Node = node; }
                        break;
                    case "body":
                        if (result.BodyTag == null) { result.BodyTag = New<IBodyTag>(); result.BodyTag.Node = node; }
                        break;
                    case "meta":
                        var meta = New<IMetaTag>();
                        meta.Node = node;
                        result.Metas.Add(meta);
                        break;
                    case "img":
                        // Images inside a field are skipped, but images inside a link are kept.
                        if (fieldNodes.Contains(node))
                            break;
                        var img = New<IImgTag>();
                        img.Node = node;
                        result.ImgTags.Add(img);
                        break;
                    case "link":
                    case "style":
                        // A link element counts only when "stylesheet" is one of its
                        // space-separated rel values, ignoring case. rel="Stylesheet" counts,
                        // rel="icon" does not.
                        if (node.Name == "link" && !node.GetAttributeValue("rel", "").Split(' ').Contains("stylesheet", StringComparer.OrdinalIgnoreCase))
                            break;
                        var style = New<IStyleTag>();
                        style.Node = node;
                        style.IsLink = node.Name == "link";
                        result.StyleTags.Add(style);
                        break;
                    case "script":
                        var script = New<IScriptTag>();
                        script.Node = node;
                        result.ScriptTags.Add(script);
                        break;
                    case "a":
                        // Anchors inside fields or links, and anchors without an href, are left
                        // out.
                        if (fieldNodes.Contains(node) || linkNodes.Contains(node) || node.Attributes["href"] == null)
                            break;
                        var anchor = New<IAnchorTag>();
                        anchor.Node = node;
                        result.AnchorTags.Add(anchor);
                        break;
                }
            }
        }
    }
}
