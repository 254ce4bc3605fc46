/*
 * Describes one data item inside a function region: a column name, a control type string, an
 * optional grid flag and order, and the start and end HTML nodes that bound it.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    public class DataItem : IDataItem
    {
        private string columnName;
        public string ColumnName
        {
            get
            {
                return this.columnName;
            }

            set
            {
                this.columnName = value;
            }
        }

        private string controlType;
        public string ControlType
        {
            get
            {
                return this.controlType;
            }

            set
            {
                this.controlType = value;
            }
        }

        /// <summary>
        /// Nullable so a missing setting stays distinct from an explicit false; callers decide how
        /// null is treated.
        /// </summary>
        private bool? showInGrid;
        public bool? ShowInGrid
        {
            get
            {
                return this.showInGrid;
            }

            set
            {
                this.showInGrid = value;
            }
        }

        /// <summary>
        /// Null means no order was given, which differs from an order of 0.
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
        /// The start and end nodes are independent; nothing here checks that both are set or that
        /// the start comes before the end.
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
