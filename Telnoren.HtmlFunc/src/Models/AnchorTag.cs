/*
 * Pairs a parsed HTML anchor node with a custom type string; both properties are freely settable
 * and start null, with no check that the node is an anchor.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class AnchorTag : IAnchorTag
    {
        private string customType;
        public string CustomType
        {
            get
            {
                return this.customType;
            }

            set
            {
                this.customType = value;
            }
        }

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
