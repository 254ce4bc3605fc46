/*
 * Returns the brands the current Actor may see as an IQueryable, which callers can still filter
 * before it runs.
 */
using System.Linq;
using Telnoren.Commerce.Contexts.Brands;
using Telnoren.Commerce.Contexts.Products;
using Telnoren.Commerce.Brands;
using Telnoren.Connect;


namespace Telnoren.Commerce.Services
{
    public class BrandService: ServiceBase
    {
        public IQueryable<IBrand> GetAllBrands()
        {           
            return Telnoren.Commerce.Contexts.Brands.VistorBehavior.QueryBrands(Actor);
        }
    }
}
