/*
 * Describes a named HTML block inside a position: its name, optional order, owning position, and
 * the start and end nodes that bound it.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class HtmlBlockPart : IHtmlBlockPart
    {
        private string blockName;
        public string BlockName
        {
            get
            {
                return this.blockName;
            }

            // Assigns the same field the getter reads, just without the this prefix.
            set
            {
                blockName = value;
            }
        }




        /// <summary>
        /// Nullable so an absent order stays distinct from 0.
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

        /// <summary>
        /// The two bounding nodes are stored as given; nothing checks their order or that both are
        /// set.
        /// </summary>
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
