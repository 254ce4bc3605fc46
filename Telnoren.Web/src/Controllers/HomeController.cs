/*
 * Shows the home page: binds the shared layout data, then lists the latest sale products, asked
 * for with the configured page size, as list rows.
 */
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Services;

namespace Telnoren.Web.Controllers
{
    /// <summary>
    /// The home page: the newest sale items.
    /// </summary>
    public class HomeController : ControllerBase
    {
        public ActionResult Index()
        {
            BindViewData();

            var productService = new ProductService();
            return View(productService.GetLatestProducts(Configuration.PageSize).ToListItems(Url, Actor));
        }
    }
}
