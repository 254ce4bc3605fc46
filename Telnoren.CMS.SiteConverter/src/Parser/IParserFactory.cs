/*
 * Gathers one parser per kind of analysed item, so a caller can hand each item of a page to its
 * parser and collect everything in the Result of one context.
 */
using Telnoren.CMS.SiteConverter.Models;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// The parsers of one view engine, bound to one context.
    /// </summary>
    public interface IParserFactory
    {
        /// <summary>
        /// The context whose Result and Items the parsers fill.
        /// </summary>
        ParserContext Context { get; }
        IParser<IMetaTag> MetaParser { get; }
        IParser<FileUrl> FileUrlParser { get; }
        IParser<ILabel> LabelParser { get; }
        IParser<IHtmlBlockPart> HtmlBlockPartParser { get; }
        IParser<IMenu> MenuParser { get; }
        IParser<IList> ListParser { get; }
        IParser<IDetail> DetailParser { get; }
        IParser<IViewPart> ViewPartParser { get; }
        IParser<IHtmlPart> HtmlPartParser { get; }
        IParser<IPosition> PositionParser { get; }
        IParser<IPageSetting> PageSettingParser { get; }
        IParser<ILayout> LayoutParser { get; }
    }
}
