/*
 * Wraps a single parsed HTML node for the head tag; the node is null until assigned and is never
 * validated.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class HeadTag : IHeadTag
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
