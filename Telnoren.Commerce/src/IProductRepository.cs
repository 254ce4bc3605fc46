using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for products with their custom fields, sale items, images and category
    /// links.
    /// </summary>
    public interface IProductRepository
    {
        IQueryable<IProduct> Products { get; }
        void Post(IProduct product);
        void Put(IProduct product);
        void Delete(IProduct product);
    }
}
