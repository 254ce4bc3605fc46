using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// A named meta goes into the page; the layout writes the page's value in its content.
    /// </summary>
    public class MetaParser : ParserBase<IMetaTag>
    {
        public MetaParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(IMetaTag item)
        {
            var name = item.Node.GetAttributeValue("name", null);
            if (string.IsNullOrEmpty(name))
                return;
            Result.Page.Metas[name] = item.Node.GetAttributeValue("content", string.Empty);
            item.Node.SetAttributeValue("content", Code(Syntax.Write(Syntax.Call("Html.PageMeta", Syntax.Str(name)))));
        }
    }
}
