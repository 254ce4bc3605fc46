using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Services;

namespace Telnoren.Web.Controllers
{
    /// <summary>
    /// The search bar's target: sale items whose product name holds the query, optionally within one
    /// category, sorted by the given sort name and paged.
    /// </summary>
    public class SearchController : ControllerBase
    {
        public ActionResult Index(int? category, string query, string sort, int? page)
        {
            BindViewData();

            var searchService = new SearchService();
            var size = Configuration.PageSize;
            var products = searchService.Search(category, query, sort).Skip(size * ((page ?? 1) - 1)).Take(size);
            return View(products.ToListItems(Url, Actor));
        }
    }
}
