using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A product attribute that holds one value per product.
    /// </summary>
    public interface ICustomField : IProductAttribute
    {
        IQueryable<IProductCustomField> ProductCustomFields { get; }
    }
}
