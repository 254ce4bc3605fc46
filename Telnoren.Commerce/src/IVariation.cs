/*
 * A product attribute that also exposes a queryable set of product variations.
 */
using System.Linq;

namespace Telnoren.Commerce
{
    public interface IVariation : IProductAttribute
    {
        IQueryable<IProductVariation> ProductVariations { get; }
    }
}
