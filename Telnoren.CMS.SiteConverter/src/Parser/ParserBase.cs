using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using HtmlAgilityPack;
using Telnoren.CMS.Content.Models;
using Telnoren.CMS.SiteConverter.Models;
using Telnoren.CMS.SiteConverter.Providers;
using Telnoren.CMS.Sites.Models;
using Telnoren.HtmlFunc;
using Telnoren.HtmlFunc.Exceptions;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// What the parsers share: they rewrite the page document in place, putting engine code where
    /// the markers were, and fill the result of the context.
    /// </summary>
    public abstract class ParserBase<T> : IParser<T>
    {
        protected ParserBase(ParserContext context, ParserSyntax syntax)
        {
            Context = context;
            Syntax = syntax;
        }

        public ParserContext Context { get; private set; }

        protected ParserSyntax Syntax { get; private set; }

        protected IParseResult Result
        {
            get { return Context.Result; }
        }

        public abstract void Parse(T item);

        protected TItem GetItem<TItem>(string key) where TItem : class
        {
            object value;
            return Context.Items.TryGetValue(key, out value) ? value as TItem : null;
        }

        /// <summary>
        /// A token for the code, to set as text or attribute value.
        /// </summary>
        protected string Code(string code)
        {
            return Context.AddCode(code);
        }

        protected HtmlNode CodeNode(HtmlNode near, string code)
        {
            return near.OwnerDocument.CreateTextNode(Code(code));
        }

        /// <summary>
        /// The marker the comment node holds, or null.
        /// </summary>
        protected static FuncComment Marker(HtmlNode node)
        {
            try
            {
                return node is HtmlCommentNode ? FuncComment.Read(string.Empty, (HtmlCommentNode)node) : null;
            }
            catch (BaseException)
            {
                return null;
            }
        }

        protected static List<HtmlNode> Between(HtmlNode startNode, HtmlNode endNode)
        {
            var nodes = new List<HtmlNode>();
            for (var node = startNode.NextSibling; node != null && node != endNode; node = node.NextSibling)
                nodes.Add(node);
            return nodes;
        }

        protected static void ReplaceBetween(HtmlNode startNode, HtmlNode endNode, params HtmlNode[] nodes)
        {
            Between(startNode, endNode).ForEach(o => o.Remove());
            foreach (var node in nodes.Reverse())
                startNode.ParentNode.InsertAfter(node, startNode);
        }

        protected static void RemoveMarkers(params HtmlNode[] nodes)
        {
            if (ParserSetting.RemoveFuncMarkers)
                foreach (var node in nodes.Where(o => o != null && o.ParentNode != null))
                    node.Remove();
        }

        protected static void RemoveMarkersIn(IEnumerable<HtmlNode> nodes)
        {
            RemoveMarkers(nodes.Where(o => Marker(o) != null).ToArray());
        }

        /// <summary>
        /// The html of a region kept as content (html parts and blocks).
        /// </summary>
        protected static string StaticHtml(HtmlNode startNode, HtmlNode endNode)
        {
            RemoveMarkersIn(AnalysisKit.RegionNodes(startNode, endNode));
            return string.Concat(Between(startNode, endNode).Select(o => o.OuterHtml)).Trim();
        }

        /// <summary>
        /// The html of a document or region as a template of the engine.
        /// </summary>
        protected string Template(string html)
        {
            return Context.Render(Syntax.Escape(html));
        }

        /// <summary>
        /// Removes the element siblings of an item template, the static samples beside it, keeping
        /// those outside the region that holds the item.
        /// </summary>
        protected static void RemoveSamples(HtmlNode itemStartNode, HtmlNode itemEndNode, HtmlNode startNode, HtmlNode endNode)
        {
            var siblings = itemStartNode.ParentNode == startNode.ParentNode ? Between(startNode, endNode) : itemStartNode.ParentNode.ChildNodes.ToList();
            var item = Between(itemStartNode, itemEndNode);
            foreach (var node in siblings.Where(o => o.NodeType == HtmlNodeType.Element && !item.Contains(o)))
                node.Remove();
        }

        /// <summary>
        /// The site-relative path of a local url, or null for an absolute url, a root path, an
        /// anchor or a script.
        /// </summary>
        protected static string LocalPath(string url, out string suffix)
        {
            var index = url.IndexOfAny(new[] { '?', '#' });
            suffix = index < 0 ? string.Empty : url.Substring(index);
            var path = index < 0 ? url : url.Substring(0, index);
            if (path.Length == 0 || path.StartsWith("/") || path.StartsWith("\\") || path.Contains(":"))
                return null;
            var parts = new List<string>();
            foreach (var part in HttpUtility.UrlDecode(path).Replace('\\', '/').Split('/'))
            {
                if (part == "..")
                {
                    if (parts.Count > 0) parts.RemoveAt(parts.Count - 1);
                }
                else if (part != "." && part != "")
                    parts.Add(part);
            }
            return string.Join("/", parts);
        }

        /// <summary>
        /// The path of a site file in the output, by the first DirectoryMap that holds it.
        /// </summary>
        protected static string MapPath(string path)
        {
            foreach (var map in ParserUtility.DirectoryMap)
            {
                var from = ParserUtility.ZipPathCombine(map.From);
                if (ParserUtility.IsInDirectory(path, from))
                    return ParserUtility.ZipPathCombine(map.To, path.Substring(from.Length));
            }
            return null;
        }

        /// <summary>
        /// Puts a part into its position of the page. Without an Order the part keeps its place
        /// among the parts of the position.
        /// </summary>
        protected void AddPosition(IPart part, HtmlNode startNode, PagePosition position)
        {
            var index = 0;
            foreach (var node in AnalysisKit.RegionNodes(part.OwnerPosition.StartNode, part.OwnerPosition.EndNode).TakeWhile(o => o != startNode))
            {
                var marker = Marker(node);
                if (marker != null && !marker.IsClose && (marker.Type == FuncType.Html || marker.Type == FuncType.HtmlBlock
                    || marker.Type == FuncType.View || marker.Type == FuncType.List || marker.Type == FuncType.Detail))
                    index++;
            }
            position.LayoutPositionId = part.OwnerPosition.Name;
            position.Order = part.Order ?? index;
            Result.Page.PagePositions.Add(position);
        }

        /// <summary>
        /// Makes a view of the region: in its position, or rendered where it stands.
        /// </summary>
        protected void AddView(IViewPart part, string viewName, DataRuleSetting dataRule)
        {
            RemoveMarkersIn(AnalysisKit.RegionNodes(part.StartNode, part.EndNode));
            var view = new CmsView() { Name = viewName, EngineName = Syntax.Type.ToString() };
            view.Body = Syntax.Header(false) + Template(string.Concat(Between(part.StartNode, part.EndNode).Select(o => o.OuterHtml)).Trim());
            if (dataRule != null)
                view.DataRules.Add(dataRule);
            Result.Views.Add(view);
            if (part.OwnerPosition != null)
                AddPosition(part, part.StartNode, new ViewPosition() { ViewName = viewName });
            else
            {
                ReplaceBetween(part.StartNode, part.EndNode, CodeNode(part.StartNode, Syntax.Write(Syntax.Call("Html.RenderView", Syntax.Str(viewName)))));
                RemoveMarkers(part.StartNode, part.EndNode);
            }
        }

        /// <summary>
        /// Adds the fields to the schema of the folder, with the html between their markers as
        /// sample value (for a file, the path of its image or link), then writes each field of the
        /// item in their place.
        /// </summary>
        protected void ParseFields(string folderName, IList<IDataItem> dataItems, string item)
        {
            var schemas = GetItem<List<Schema>>(ParserUtility.AllSchemasKey);
            if (schemas == null)
                Context.Items[ParserUtility.AllSchemasKey] = schemas = new List<Schema>();
            var schema = schemas.FirstOrDefault(o => o.Name.IgnoreCaseEquals(folderName));
            if (schema == null)
                schemas.Add(schema = new Schema() { Name = folderName });
            foreach (var dataItem in dataItems)
            {
                var controlType = dataItem.ControlType ?? ParserSetting.DefaultControlType;
                var isFile = ParserSetting.ControlType_File.IgnoreCaseEquals(controlType);
                var nodes = Between(dataItem.StartNode, dataItem.EndNode);
                var fileNode = AnalysisKit.RegionNodes(dataItem.StartNode, dataItem.EndNode).FirstOrDefault(o => o.Name == "img" || o.Name == "a");
                var attribute = fileNode == null ? null : fileNode.Name == "img" ? "src" : "href";
                string suffix;
                var sample = isFile ? (fileNode == null ? null : LocalPath(fileNode.GetAttributeValue(attribute, string.Empty), out suffix))
                    : string.Concat(nodes.Select(o => o.OuterHtml)).Trim();
                if (!schema.Columns.Any(o => o.Name.IgnoreCaseEquals(dataItem.ColumnName)))
                    schema.Columns.Add(new Column()
                    {
                        Name = dataItem.ColumnName,
                        Label = dataItem.ColumnName,
                        ControlType = controlType,
                        ShowInGrid = dataItem.ShowInGrid ?? true,
                        DataType = ParserSetting.ControlType_Date.IgnoreCaseEquals(controlType) ? DataType.DateTime : DataType.String,
                        Order = dataItem.Order ?? schema.Columns.Count,
                        DefaultValue = sample
                    });
                var value = Syntax.Write(Syntax.Field(item, dataItem.ColumnName, controlType));
                if (isFile && fileNode != null)
                    fileNode.SetAttributeValue(attribute, Code(value));
                else
                    ReplaceBetween(dataItem.StartNode, dataItem.EndNode, CodeNode(dataItem.StartNode, value));
                RemoveMarkers(dataItem.StartNode, dataItem.EndNode);
            }
        }
    }
}
