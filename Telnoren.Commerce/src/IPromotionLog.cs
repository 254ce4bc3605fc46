namespace Telnoren.Commerce
{
    /// <summary>
    /// A record of a discount a promotion rule gave on an order.
    /// </summary>
    public interface IPromotionLog
    {
        int Id { get; set; }
        IOrder Order { get; set; }
        IOrderItem OrderItem { get; set; }
        IProduct Product { get; set; }
        IPromotionRule PromotionRule { get; set; }
        decimal Discount { get; set; }
        string Remark { get; set; }
        string UserName { get; set; }
    }
}
