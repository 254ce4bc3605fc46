/*
 * Wraps a single parsed HTML node for a meta tag; the node is null until assigned and is never
 * validated.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class MetaTag : IMetaTag
    {
        private HtmlNode node;
        public HtmlNode Node
        {
            get
            {
                return this.node;
            }

            set
            {
                this.node = value;
            }
        }
    }
}
