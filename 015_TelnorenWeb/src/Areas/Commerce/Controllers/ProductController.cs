using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts.Products;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    //http://{domain}/Commerce/Product/
    public class ProductController : ManagementController
    {
        public ActionResult Edit(int id)
        {
            IProduct product = Actor.QueryProducts().FirstOrDefault(i => i.Id == id);
            if (product == null)
            {
                return this.HttpNotFound();
            }
            return View(product);
        }
    }
}
