/*
 * Hands a visitor the product type repository's queryable unexecuted, so callers can still filter,
 * sort or page it.
 */
using System.Linq;
using System.Linq.Expressions;
using Telnoren.Domain;
using Telnoren.IoC;
using Telnoren.Commerce.Contexts;
using Telnoren.Commerce.Contexts.ProductTypes;

namespace Telnoren.Commerce.Contexts.ProductTypes {
    public static class VistorBehavior {

        public static IQueryable<IProductType> QueryProductTypes(this IVistor actor) {
            return ContextContainer.Current.Resolve<IProductTypeRepository>().ProductTypes;
        }

    }
}
