using System;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A customer's review of a product bought in an order. Only published reviews are shown to
    /// visitors.
    /// </summary>
    public interface IProductReview
    {
        int Id { get; set; }
        IProduct Product { get; set; }
        IOrder Order { get; set; }
        ICustomer Customer { get; set; }
        StarLevel Rate { get; set; }
        string Remark { get; set; }
        bool IsPublished { get; set; }
        DateTime CreateDate { get; set; }
    }
}
