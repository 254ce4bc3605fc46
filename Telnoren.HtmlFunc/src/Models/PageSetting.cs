/*
 * Settable page settings held as strings, nullable flags and a nullable menu index, with every
 * setting except Name paired with its own HtmlNode property.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class PageSetting : IPageSetting
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string Layout { get; set; }

        public string Parent { get; set; }

        /// <summary>
        /// The nullable bool and int values stay null when unset, which is distinct from false or
        /// zero.
        /// </summary>
        public bool? HomePage { get; set; }

        public bool? ShowMenu { get; set; }

        public int? MenuIndex { get; set; }

        public HtmlNode TitleFuncNode { get; set; }

        public HtmlNode LayoutFuncNode { get; set; }

        public HtmlNode ParentFuncNode { get; set; }

        public HtmlNode HomePageFuncNode { get; set; }

        public HtmlNode ShowMenuFuncNode { get; set; }

        public HtmlNode MenuIndexFuncNode { get; set; }
    }
}
