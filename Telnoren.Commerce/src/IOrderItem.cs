using System.Collections.Generic;

namespace Telnoren.Commerce
{
    /// <summary>
    /// One line of an order. Custom fields and variations are kept as plain name and value text.
    /// </summary>
    public interface IOrderItem
    {
        int Id { get; set; }
        IOrder Order { get; set; }
        int ProductId { get; set; }
        int SaleItemId { get; set; }
        string ProductName { get; set; }
        string SKU { get; set; }
        int Quantity { get; set; }
        decimal UnitPrice { get; set; }
        decimal Discount { get; set; }
        decimal SubTotal { get; set; }
        decimal TaxCost { get; set; }
        decimal Total { get; set; }
        List<IOrderItemCustomField> OrderItemCustomFields { get; }
        List<IOrderItemVariation> OrderItemVariations { get; }
    }
}
