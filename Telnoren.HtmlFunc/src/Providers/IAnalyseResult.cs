/*
 * Collects the outcome of analysing one page: the layout and the page settings, the marker regions
 * grouped by kind, and the page's html, head, title and body elements with its meta, img, style,
 * script and anchor tags.
 */
using System.Collections.Generic;

namespace Telnoren.HtmlFunc.Providers
{
    /// <summary>
    /// Everything found in one page.
    /// </summary>
    public interface IAnalyseResult
    {
        ILayout Layout { get; set; }
        IPageSetting PageSetting { get; set; }
        IList<IPosition> Positions { get; set; }
        IList<IHtmlPart> HtmlParts { get; set; }
        IList<IViewPart> ViewParts { get; set; }
        IList<IHtmlBlockPart> HtmlBlocks { get; set; }
        IList<ILabel> Labels { get; set; }
        IList<IMenu> Menus { get; set; }
        /// <summary>
        /// IList here resolves to this namespace's list view interface, not
        /// System.Collections.IList, so each entry is a list view with its paging, ordering and
        /// item template.
        /// </summary>
        IList<IList> Lists { get; set; }
        IList<IDetail> Details { get; set; }
        IList<ICustom> Customs { get; set; }
        IHtmlTag HtmlTag { get; set; }
        IHeadTag HeadTag { get; set; }
        ITitleTag TitleTag { get; set; }
        IBodyTag BodyTag { get; set; }
        IList<IMetaTag> Metas { get; set; }
        IList<IImgTag> ImgTags { get; set; }
        IList<IStyleTag> StyleTags { get; set; }
        IList<IScriptTag> ScriptTags { get; set; }
        IList<IAnchorTag> AnchorTags { get; set; }
    }
}
