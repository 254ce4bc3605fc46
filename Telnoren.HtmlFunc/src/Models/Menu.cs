using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class Menu : IMenu, IFuncMarker
    {
        /// <summary>
        /// The link and link text nodes mark the parts of each menu item that are filled per entry.
        /// </summary>
        public HtmlNode LinkStartNode { get; set; }

        public HtmlNode LinkEndNode { get; set; }

        public HtmlNode LinkTextStartNode { get; set; }

        public HtmlNode LinkTextEndNode { get; set; }

        /// <summary>
        /// The attribute itself is kept so the class it carries can be moved to the current item.
        /// </summary>
        public HtmlAttribute CurrentClassAttribute { get; set; }

        public HtmlNode ItemStartNode { get; set; }

        public HtmlNode ItemEndNode { get; set; }

        public HtmlNode StartNode { get; set; }

        public HtmlNode EndNode { get; set; }
    }
}
