using Telnoren.CMS.Sites.Models;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// The detail becomes a view of the content of the folder that the page url names.
    /// </summary>
    public class DetailParser : ParserBase<IDetail>
    {
        public DetailParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(IDetail item)
        {
            ParseFields(item.FolderName, item.DataItems, Syntax.Member(Syntax.Ref("ViewBag"), item.FolderName));
            AddView(item, item.ViewName ?? item.FolderName + "Detail", new DataRuleSetting()
            {
                DataName = item.FolderName,
                FolderName = item.FolderName,
                TakeOperation = TakeOperation.First
            });
        }
    }
}
