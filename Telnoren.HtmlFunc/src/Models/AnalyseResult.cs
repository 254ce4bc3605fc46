/*
 * Holds what is found when a page is analysed. Single-value properties cover the layout and the
 * html, head, title and body tags. Lists cover positions, HTML parts, view parts, blocks, labels,
 * menus, lists, details, customs, metas, and img, style, script and anchor tags. The constructor
 * gives every list an empty instance and gets a page setting from the provider factory, so callers
 * can add to any collection at once. The single-value properties stay null until a caller assigns
 * them.
 */
using Telnoren.HtmlFunc.Providers;
using System.Collections.Generic;

namespace Telnoren.HtmlFunc.Models
{
    public class AnalyseResult : IAnalyseResult
    {
        /// <summary>
        /// Every list gets a fresh, empty instance, so no collection starts null and two results
        /// never share a list.
        /// </summary>
        public AnalyseResult()
        {
            // The page setting is the one member not built here; it is whatever the provider
            // factory returns for IPageSetting.
            this.PageSetting = Provider.Factory.GetProvider<IPageSetting>();
            this.Positions = new List<IPosition>();
            this.HtmlParts = new List<IHtmlPart>();
            this.ViewParts = new List<IViewPart>();
            this.HtmlBlocks = new List<IHtmlBlockPart>();
            this.Labels = new List<ILabel>();
            this.Menus = new List<IMenu>();
            // Qualified with the Providers namespace to make clear that the element type is that
            // namespace's IList, not a collection interface.
            this.Lists = new List<Providers.IList>();
            this.Details = new List<IDetail>();
            this.Customs = new List<ICustom>();
            this.Metas = new List<IMetaTag>();
            this.ImgTags = new List<IImgTag>();
            this.StyleTags = new List<IStyleTag>();
            this.ScriptTags = new List<IScriptTag>();
            this.AnchorTags = new List<IAnchorTag>();
        }
        /// <summary>
        /// Layout, like HtmlTag, HeadTag, TitleTag and BodyTag below, has no initial value and is
        /// null until assigned.
        /// </summary>
        private ILayout layout;
        public ILayout Layout
        {
            get { return this.layout; }
            set { this.layout = value; }
        }

        private IPageSetting pagesetting;
        public IPageSetting PageSetting
        {
            get { return this.pagesetting; }
            set { this.pagesetting = value; }
        }

        private IList<IPosition> positions;
        /// <summary>
        /// Every setter accepts any value, including null, so a caller can replace or clear a list
        /// the constructor created. Later readers then see the replacement, not the original empty
        /// list.
        /// </summary>
        public IList<IPosition> Positions
        {
            get { return this.positions; }
            set { this.positions = value; }
        }


        private IList<IHtmlPart> htmlParts;
        public IList<IHtmlPart> HtmlParts
        {
            get { return this.htmlParts; }
            set { this.htmlParts = value; }
        }

        private IList<IViewPart> viewParts;
        public IList<IViewPart> ViewParts
        {
            get { return this.viewParts; }
            set { this.viewParts = value; }
        }


        private IList<IHtmlBlockPart> htmlBlocks;
        public IList<IHtmlBlockPart> HtmlBlocks
        {
            get { return this.htmlBlocks; }
            set { this.htmlBlocks = value; }
        }


        private IList<ILabel> labels;
        public IList<ILabel> Labels
        {
            get { return this.labels; }
            set { this.labels = value; }
        }


        private IList<IMenu> menus;
        public IList<IMenu> Menus
        {
            get { return this.menus; }
            set { this.menus = value; }
        }


        private IList<Providers.IList> lists;
        public IList<Providers.IList> Lists
        {
            get { return this.lists; }
            set { this.lists = value; }
        }


        private IList<IDetail> details;
        public IList<IDetail> Details
        {
            get { return this.details; }
            set { this.details = value; }
        }

        private IList<ICustom> customs;
        public IList<ICustom> Customs
        {
            get { return this.customs; }
            set { this.customs = value; }
        }

        /// <summary>
        /// The html, head, title and body tags are held singly, while metas, images, styles,
        /// scripts and anchors are held as lists that may have many entries.
        /// </summary>
        private IHtmlTag htmlTag;
        public IHtmlTag HtmlTag
        {
            get { return this.htmlTag; }
            set { this.htmlTag = value; }
        }

        private IHeadTag headTag;
        public IHeadTag HeadTag
        {
            get { return this.headTag; }
            set { this.headTag = value; }
        }

        private ITitleTag titleTag;
        public ITitleTag TitleTag
        {
            get { return this.titleTag; }
            set { this.titleTag = value; }
        }

        private IBodyTag bodyTag;
        public IBodyTag BodyTag
        {
            get { return this.bodyTag; }
            set { this.bodyTag = value; }
        }

        private IList<IMetaTag> metas;
        public IList<IMetaTag> Metas
        {
            get { return this.metas; }
            set { this.metas = value; }
        }

        private IList<IImgTag> imgTags;
        public IList<IImgTag> ImgTags
        {
            get { return this.imgTags; }
            set { this.imgTags = value; }
        }

        private IList<IStyleTag> styleTags;
        public IList<IStyleTag> StyleTags
        {
            get { return this.styleTags; }
            set { this.styleTags = value; }
        }

        private IList<IScriptTag> scriptTags;
        public IList<IScriptTag> ScriptTags
        {
            get { return this.scriptTags; }
            set { this.scriptTags = value; }
        }

        private IList<IAnchorTag> anchorTags;
        public IList<IAnchorTag> AnchorTags
        {
            get { return this.anchorTags; }
            set { this.anchorTags = value; }
        }
    }
}
