using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for brands. Exclude and Include hide or show a brand in a product type.
    /// </summary>
    public interface IBrandRepository
    {
        IQueryable<IBrand> Brands { get; }
        void Post(IBrand brand);
        void Put(IBrand brand);
        void Delete(IBrand brand);
        void Exclude(IBrand brand, IProductType productType);
        void Include(IBrand brand, IProductType productType);
    }
}
