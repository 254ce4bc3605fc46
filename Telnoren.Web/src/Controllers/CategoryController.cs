/*
 * Shows one category's products: the category is looked up among those the visitor's category
 * query returns, and a missing one answers 404. Otherwise the layout data and the category
 * breadcrumb are bound, and one sorted page of products is listed.
 */
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Services;

namespace Telnoren.Web.Controllers
{
    /// <summary>
    /// A category's sale items, sorted and paged like a brand's.
    /// </summary>
    public class CategoryController : ControllerBase
    {
        public ActionResult Index(int id, int? page, string sort)
        {
            var category = Telnoren.Commerce.Contexts.Categories.VistorBehavior.QueryCategories(Actor).FirstOrDefault(i => i.Id == id);
            if (category == null)
            {
                return HttpNotFound();
            }

            BindViewData();
            Select(category);

            var productService = new ProductService();
            // A missing page means page 1, and any sort name other than the four known ones gives
            // the Featured order.
            var products = productService.GetProductsByCategoryId(id, ProductListExtensions.ToSortType(sort), page ?? 1, Configuration.PageSize);
            return View(products.ToListItems(Url, Actor));
        }
    }
}
