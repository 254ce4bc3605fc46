using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for categories. Include and Exclude link a product to a category or unlink
    /// it.
    /// </summary>
    public interface ICategoryRepository
    {
        IQueryable<ICategory> Categories { get; }
        void Post(ICategory category);
        void Put(ICategory category);
        void Delete(ICategory category);
        void Include(ICategory category, IProduct product);
        void Exclude(ICategory category, IProduct product);
    }
}
