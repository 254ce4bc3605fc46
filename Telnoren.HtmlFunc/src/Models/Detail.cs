/*
 * Describes a detail function region: the folder and view names it refers to, its data items, an
 * optional order, the position that owns it, and its start and end HTML nodes.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;
using System.Collections.Generic;

namespace Telnoren.HtmlFunc.Models
{
    public class Detail : IDetail
    {
        /// <summary>
        /// Only DataItems is created here, so items can be added at once; every other property
        /// starts null.
        /// </summary>
        public Detail()
        {
            this.DataItems = new List<IDataItem>();
        }

        private string folderName;
        public string FolderName
        {
            get
            {
                return this.folderName;
            }

            set
            {
                this.folderName = value;
            }
        }

        /// <summary>
        /// The setter may replace the list or set it to null, after which callers must check before
        /// adding items.
        /// </summary>
        private IList<IDataItem> dataitems;
        public IList<IDataItem> DataItems
        {
            get
            {
                return this.dataitems;
            }

            set
            {
                this.dataitems = value;
            }
        }
        private string viewName;
        public string ViewName
        {
            get
            {
                return this.viewName;
            }

            set
            {
                this.viewName = value;
            }
        }

        /// <summary>
        /// A null order means none was given, which is distinct from 0.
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
        /// Points back to the position that contains this detail; it is a reference, so changes
        /// made through it affect that shared position object.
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
