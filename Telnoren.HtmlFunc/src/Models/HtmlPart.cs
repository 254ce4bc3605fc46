/*
 * Describes a plain HTML part within a position. It has the same optional order, owning position
 * and bounding start and end nodes as a block, but no name.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class HtmlPart : IHtmlPart
    {
        /// <summary>
        /// Null means no order was given, which is not the same as 0.
        /// </summary>
        private int? order;
        public int? Order
        {
            get
            {
                return this.order;
            }

            set
            {
                this.order = value;
            }
        }


        /// <summary>
        /// A shared reference to the containing position, null until assigned.
        /// </summary>
        private IPosition ownerPosition;
        public IPosition OwnerPosition
        {
            get
            {
                return this.ownerPosition;
            }

            set
            {
                this.ownerPosition = value;
            }
        }

        private HtmlNode startNode;
        public HtmlNode StartNode
        {
            get
            {
                return this.startNode;
            }

            set
            {
                this.startNode = value;
            }
        }

        private HtmlNode endNode;
        public HtmlNode EndNode
        {
            get
            {
                return this.endNode;
            }

            set
            {
                this.endNode = value;
            }
        }
    }
}
