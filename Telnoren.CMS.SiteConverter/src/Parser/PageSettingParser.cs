using HtmlAgilityPack;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// Fills the page from the settings; without a Title marker the title is the page's title
    /// tag. A page shows in the menu unless ShowMenu is false.
    /// </summary>
    public class PageSettingParser : ParserBase<IPageSetting>
    {
        public PageSettingParser(ParserContext context, ParserSyntax syntax) : base(context, syntax) { }

        public override void Parse(IPageSetting item)
        {
            var page = Result.Page;
            var titleTag = GetItem<ITitleTag>("TitleKey");
            page.Name = item.Name;
            page.Layout = item.Layout;
            page.Title = item.Title ?? (titleTag == null ? null : HtmlEntity.DeEntitize(titleTag.Node.InnerText).Trim());
            page.IsDefault = item.HomePage ?? false;
            page.ShowInMenu = item.ShowMenu ?? true;
            page.MenuOrder = item.MenuIndex ?? 0;
            RemoveMarkers(item.TitleFuncNode, item.LayoutFuncNode, item.ParentFuncNode, item.HomePageFuncNode, item.ShowMenuFuncNode, item.MenuIndexFuncNode);
        }
    }
}
