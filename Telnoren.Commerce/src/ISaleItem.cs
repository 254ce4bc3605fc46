using System.Collections.Generic;

namespace Telnoren.Commerce
{
    /// <summary>
    /// One sellable variant of a product, with its own SKU, prices and stock. DeliveryDays 0 means
    /// the shop default.
    /// </summary>
    public interface ISaleItem
    {
        int Id { get; set; }
        IProduct Product { get; set; }
        string SKU { get; set; }
        decimal PurchasePrice { get; set; }
        decimal RetailPrice { get; set; }
        int Stock { get; set; }
        int DeliveryDays { get; set; }
        List<IProductVariation> ProductVariations { get; set; }
    }
}
