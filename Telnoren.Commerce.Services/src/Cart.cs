using System.Collections.Generic;

namespace Telnoren.Commerce.Services
{
    /// <summary>
    /// Shopping cart totals and its line items. All figures are stored as set, with nothing
    /// recomputed here.
    /// </summary>
    public class Cart
    {
        private int id;
        /// <summary>
        /// Id of Cart
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Discount applied to the order as a whole, separate from the per-line CartItem.Discount
        /// values.
        /// </summary>
        private decimal orderDiscount;
        /// <summary>
        /// Discount of the Order
        /// </summary>
        public decimal OrderDiscount
        {
            get { return orderDiscount; }
            set { orderDiscount = value; }
        }

        /// <summary>
        /// Kept in step by the caller. For example, lines of 7.50 and 2.00 give 9.50.
        /// </summary>
        private decimal subTotal;
        /// <summary>
        /// Sum of the subTotal of each cartItem
        /// </summary>
        public decimal SubTotal
        {
            get { return subTotal; }
            set { subTotal = value; }
        }

        private decimal totalDiscount;
        /// <summary>
        /// Total discount of the Cart
        /// </summary>
        public decimal TotalDiscount
        {
            get { return totalDiscount; }
            set { totalDiscount = value; }
        }

        /// <summary>
        /// Sum of each line's TaxCost. For example, 0.75 and 0.20 give 0.95.
        /// </summary>
        private decimal taxCost;
        /// <summary>
        /// Sum of Tax Cost of each cartItem
        /// </summary>
        public decimal TaxCost
        {
            get { return taxCost; }
            set { taxCost = value; }
        }

        private decimal shippingCost;
        /// <summary>
        /// Shipping Cost
        /// </summary>
        public decimal ShippingCost
        {
            get { return shippingCost; }
            set { shippingCost = value; }
        }

        private decimal paymentMethodCost;
        /// <summary>
        /// Payment Cost
        /// </summary>
        public decimal PaymentMethodCost
        {
            get { return paymentMethodCost; }
            set { paymentMethodCost = value; }
        }

        private decimal total;
        /// <summary>
        /// Total=SubTotal + Total Discount + OrderDiscount + Tax Cost + Shipping Cost + Payment Cost
        /// </summary>
        public decimal Total
        {
            get { return total; }
            set { total = value; }
        }

        /// <summary>
        /// Can be null until a caller assigns a list; the setter swaps the whole list.
        /// </summary>
        private List<CartItem> items;
        /// <summary>
        /// Item list
        /// </summary>
        public List<CartItem> Items
        {
            get { return items; }
            set { items = value; }
        }

    }
}
