namespace Telnoren.Commerce.Services
{
    /// <summary>
    /// Line in a cart: one sale item (a variant, by Sku) with its quantity and the money figures
    /// for it. The setters only store values, so callers keep the totals consistent.
    /// </summary>
    public class CartItem
    {
        private int id;
        /// <summary>
        /// Id of shopping cart
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private string image;
        /// <summary>
        /// Uri of Thumbnail
        /// </summary>
        public string Image
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// Names the variant bought, so two lines of the same product with different sale items
        /// stay distinct.
        /// </summary>
        private int saleItemId;
        /// <summary>
        /// See SaleItem in KCommerce
        /// </summary>
        public int SaleItemId
        {
            get { return saleItemId; }
            set { saleItemId = value; }
        }

        private string sku;
        /// <summary>
        /// Sku of SaleItem
        /// </summary>
        public string Sku
        {
            get { return sku; }
            set { sku = value; }
        }

        private int productId;
        /// <summary>
        /// Product of SaleItem
        /// </summary>
        public int ProductId
        {
            get { return productId; }
            set { productId = value; }
        }

        private string productName;
        /// <summary>
        /// Name of SaleItem
        /// </summary>
        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        private decimal unitPrice;
        /// <summary>
        /// Unit Price of SaleItem
        /// </summary>
        public decimal UnitPrice
        {
            get { return unitPrice; }
            set { unitPrice = value; }
        }

        private int quantity;
        /// <summary>
        /// Quantity of the Sales
        /// </summary>
        public int Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        /// <summary>
        /// Set by the caller and not computed here. For example, 3 units at 2.50 give 7.50.
        /// </summary>
        private decimal subTotal;
        /// <summary>
        /// SubTotal: Quantity * Unit Price
        /// </summary>
        public decimal SubTotal
        {
            get { return subTotal; }
            set { subTotal = value; }
        }

        private decimal discount;
        /// <summary>
        /// Discount of the Cost
        /// </summary>
        public decimal Discount
        {
            get { return discount; }
            set { discount = value; }
        }

        private decimal taxCost;
        /// <summary>
        /// Tax Cost
        /// </summary>
        public decimal TaxCost
        {
            get { return taxCost; }
            set { taxCost = value; }
        }

        /// <summary>
        /// Stored as given, like SubTotal; changing Quantity or UnitPrice does not refresh it.
        /// </summary>
        private decimal total;
        /// <summary>
        /// Total=Subtotal+Discount+TaxCost
        /// </summary>
        public decimal Total
        {
            get { return total; }
            set { total = value; }
        }
    }
}
