/*
 * Builds every parser once over one context and one syntax, so all of them put code tokens into
 * the same context, fill the same Result and write code for the same engine in both layout and
 * views.
 */
using Telnoren.CMS.SiteConverter.Models;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// The twelve parsers, each writing the code of the given syntax.
    /// </summary>
    public class ParserFactory : IParserFactory
    {
        /// <summary>
        /// Construction does no parsing; each parser only keeps the context and syntax it is given.
        /// </summary>
        public ParserFactory(ParserContext context, ParserSyntax syntax)
        {
            Context = context;
            MetaParser = new MetaParser(context, syntax);
            FileUrlParser = new FileUrlParser(context, syntax);
            LabelParser = new LabelParser(context, syntax);
            HtmlBlockPartParser = new HtmlBlockPartParser(context, syntax);
            MenuParser = new MenuParser(context, syntax);
            ListParser = new ListParser(context, syntax);
            DetailParser = new DetailParser(context, syntax);
            ViewPartParser = new ViewPartParser(context, syntax);
            HtmlPartParser = new HtmlPartParser(context, syntax);
            PositionParser = new PositionParser(context, syntax);
            PageSettingParser = new PageSettingParser(context, syntax);
            LayoutParser = new LayoutParser(context, syntax);
        }

        /// <summary>
        /// The same instance that every parser below holds, so Result read here is the one they
        /// fill.
        /// </summary>
        public ParserContext Context { get; private set; }
        public IParser<IMetaTag> MetaParser { get; private set; }
        public IParser<FileUrl> FileUrlParser { get; private set; }
        public IParser<ILabel> LabelParser { get; private set; }
        public IParser<IHtmlBlockPart> HtmlBlockPartParser { get; private set; }
        public IParser<IMenu> MenuParser { get; private set; }
        public IParser<IList> ListParser { get; private set; }
        public IParser<IDetail> DetailParser { get; private set; }
        public IParser<IViewPart> ViewPartParser { get; private set; }
        public IParser<IHtmlPart> HtmlPartParser { get; private set; }
        public IParser<IPosition> PositionParser { get; private set; }
        public IParser<IPageSetting> PageSettingParser { get; private set; }
        public IParser<ILayout> LayoutParser { get; private set; }
    }
}
