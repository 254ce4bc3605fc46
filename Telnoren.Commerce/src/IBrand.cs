using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A brand, with its products and the product types it is shown in.
    /// </summary>
    public interface IBrand
    {
        int Id { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string Logo { get; set; }
        IQueryable<IProduct> Products { get; }
        IQueryable<IProductType> ProductTypes { get; set; }
    }
}
