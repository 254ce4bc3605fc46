using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.Categories;
using Telnoren.Commerce.Contexts.Categories;
using Telnoren.Commerce.Products;
using Telnoren.Commerce.Contexts.Products;
using Telnoren.Connect;

namespace Telnoren.Commerce.Services
{
    public class CategoryService : ServiceBase
    {
        
        /// <summary>
        /// Categories visible to the current actor.
        /// </summary>
        public IEnumerable<ICategory> GetAllCategories()
        {
            return Telnoren.Commerce.Contexts.Categories.VistorBehavior
                               .QueryCategories(Actor);
        }


        /// <summary>
        /// Uses the first product visible to the actor whose Id matches, and returns that product's
        /// categories, or none when no such product is visible.
        /// </summary>
        public IEnumerable<ICategory> GetCategoriesByProductId(int id)
        {
            var product = Telnoren.Commerce.Contexts.Products.VistorBehavior
                               .QueryProducts(Actor).Where(i=>i.Id == id).FirstOrDefault();
            return product == null ? Enumerable.Empty<ICategory>() : product.Categories;
        }

    }
}
