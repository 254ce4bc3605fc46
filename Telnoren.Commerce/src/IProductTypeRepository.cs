using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for product types with their custom fields and variations.
    /// </summary>
    public interface IProductTypeRepository
    {
        IQueryable<IProductType> ProductTypes { get; }
        void Post(IProductType productType);
        void Put(IProductType productType);
        void Delete(IProductType productType);
    }
}
