namespace Telnoren.Commerce
{
    /// <summary>
    /// One line of a cart: SubTotal = UnitPrice x Quantity, Total = SubTotal - Discount + TaxCost.
    /// </summary>
    public interface ICartItem
    {
        int Id { get; set; }
        IProduct Product { get; set; }
        ISaleItem SaleItem { get; set; }
        string ProductName { get; set; }
        string SKU { get; set; }
        int Quantity { get; set; }
        decimal UnitPrice { get; set; }
        decimal Discount { get; set; }
        decimal SubTotal { get; set; }
        decimal TaxCost { get; set; }
        decimal Total { get; set; }
    }
}
