namespace Telnoren.Commerce.Services
{
    /// <summary>
    /// One sellable variant of a Product, with its own price, stock, Sku and delivery time.
    /// </summary>
    public class SaleInfo
    {
        private int id;
        /// <summary>
        /// Id of SaleItem
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private string name;
        /// <summary>
        /// Name of SaleItem
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private decimal price;
        /// <summary>
        /// Price of SaleItem
        /// </summary>
        public decimal Price
        {
            get { return price; }
            set { price = value; }
        }
        /// <summary>
        /// Units on hand as an int. Nothing here stops it from going negative.
        /// </summary>
        private int stock;
        /// <summary>
        /// Inventory of SaleItem
        /// </summary>
        public int Stock
        {
            get { return stock; }
            set { stock = value; }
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
        /// <summary>
        /// The items this sale variant is made of, as the caller sets them.
        /// </summary>
        private Item[] items;
        /// <summary>
        /// Items of SaleItem
        /// </summary>
        public Item[] Items
        {
            get { return items; }
            set { items = value; }
        }
        /// <summary>
        /// Whole days until delivery for this variant.
        /// </summary>
        private int deliveryDays;
        /// <summary>
        /// DeliveryDays
        /// </summary>
        public int DeliveryDays
        {
            get { return deliveryDays; }
            set { deliveryDays = value; }
        }
    }
}
