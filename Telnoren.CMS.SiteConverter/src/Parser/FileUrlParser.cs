using System.IO;
using System.Linq;
using Telnoren.CMS.SiteConverter.Models;
using Telnoren.HtmlFunc;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// Rewrites the url of an image, linked style, script or anchor: a page of the site becomes
    /// its page url, a file its path in the output by the DirectoryMap. Linked styles and scripts
    /// are recorded in load order and written by one include where the first of them stood. In
    /// positioned html parts and blocks, which are content, not templates, the urls are plain paths.
    /// </summary>
    public class FileUrlParser : ParserBase<FileUrl>
    {
        public FileUrlParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(FileUrl item)
        {
            var node = item.Node;
            var attribute = node.Name == "a" || node.Name == "link" ? "href" : "src";
            var url = node.GetAttributeValue(attribute, null);
            string suffix = null;
            var path = url == null ? null : LocalPath(url, out suffix);
            if (path == null)
                return;
            var isStatic = IsStatic(node);
            if (node.Name == "a" && ParserUtility.IsHtmlFile(path))
            {
                var page = Path.GetFileNameWithoutExtension(path);
                node.SetAttributeValue(attribute, (isStatic ? "/" + page : Code(Syntax.Write(Syntax.Call("Url.PageUrl", Syntax.Str(page))))) + suffix);
                return;
            }
            var mapped = MapPath(path);
            if (mapped == null)
                return;
            if ((node.Name == "link" || node.Name == "script") && !isStatic)
            {
                var names = node.Name == "link" ? Result.OrderedStyles : Result.OrderedScripts;
                if (names.Count == 0)
                    node.ParentNode.ReplaceChild(CodeNode(node, Syntax.Write(Syntax.Call(node.Name == "link" ? "Html.IncludeStyles" : "Html.IncludeScripts"))), node);
                else
                    node.Remove();
                names.Add(Path.GetFileName(mapped));
                return;
            }
            node.SetAttributeValue(attribute, (isStatic ? "/" + mapped : Code(Syntax.Write(Syntax.Call("Url.ResourceUrl", Syntax.Str(mapped))))) + suffix);
        }

        private bool IsStatic(HtmlAgilityPack.HtmlNode node)
        {
            var result = GetItem<IAnalyseResult>(ParserUtility.CurrentAnalyseResultKey);
            return result != null && result.HtmlParts.Where(o => o.OwnerPosition != null).Select(o => AnalysisKit.RegionNodes(o.StartNode, o.EndNode))
                .Concat(result.HtmlBlocks.Select(o => AnalysisKit.RegionNodes(o.StartNode, o.EndNode))).Any(o => o.Contains(node));
        }
    }
}
