/*
 * Gives a visitor a queryable of all brands from the repository resolved in the current IoC
 * context.
 */
using System.Linq;
using Telnoren.Commerce.Brands;
using Telnoren.Commerce.ProductTypes;
using Telnoren.IoC;

namespace Telnoren.Commerce.Contexts.Brands
{
    public static class VistorBehavior
    {
        public static IQueryable<IBrand> QueryBrands(this IVistor actor)
        {
            return Telnoren.IoC.ContextContainer.Current.Resolve<IBrandRepository>().Brands;
        }
    }
}
