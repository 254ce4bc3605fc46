using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// What is left of the page document is the layout, with the page title in its title tag.
    /// </summary>
    public class LayoutParser : ParserBase<ILayout>
    {
        public LayoutParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(ILayout item)
        {
            var titleTag = GetItem<ITitleTag>("TitleKey");
            if (titleTag != null)
            {
                titleTag.Node.RemoveAllChildren();
                titleTag.Node.AppendChild(CodeNode(titleTag.Node, Syntax.Write(Syntax.Call("Html.PageTitle"))));
            }
            RemoveMarkersIn(item.Document.DocumentNode.Descendants());
            Result.Layout.Name = item.Name;
            Result.Layout.EngineName = Syntax.Type.ToString();
            Result.Layout.Body = Syntax.Header(true) + Template(item.Document.DocumentNode.OuterHtml);
            if (Result.Page.Layout == null)
                Result.Page.Layout = item.Name;
        }
    }
}
