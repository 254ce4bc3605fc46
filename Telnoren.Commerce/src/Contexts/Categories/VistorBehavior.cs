/*
 * Gives a visitor a queryable of all categories from the repository resolved in the current IoC
 * context.
 */
using System.Linq;
using Telnoren.Commerce.Categories;

namespace Telnoren.Commerce.Contexts.Categories
{
    public static class VistorBehavior
    {
        public static IQueryable<ICategory> QueryCategories(this IVistor actor)
        {
            return Telnoren.IoC.ContextContainer.Current.Resolve<ICategoryRepository>().Categories;
        }
    }
}
