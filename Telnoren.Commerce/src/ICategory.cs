using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A node of the category tree; a null Parent marks a top-level category.
    /// </summary>
    public interface ICategory
    {
        int Id { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string Photo { get; set; }
        ICategory Parent { get; set; }
        IQueryable<ICategory> Children { get; }
        IQueryable<IProduct> Products { get; }
    }
}
