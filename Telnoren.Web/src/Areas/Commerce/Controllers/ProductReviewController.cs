/*
 * Serves the management pages for product reviews: a paged, newest-first list, plus posted actions
 * that flip a review's published flag or delete it. Reviews are read through the visitor query
 * scoped to the current Actor and written back through the editor behavior. The list builds its
 * links once with id -1, then swaps that text for each row's product or customer id.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Web.Mvc;
using Telnoren.Commerce.Contexts;
using Products = Telnoren.Commerce.Contexts.Products;
using Telnoren.Commerce;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    public class ProductReviewController : ManagementController
    {
        //
        // GET: /Commerce/ProductReview/

        public ActionResult Index(int? page, int? pageSize)
        {
            // Pages are 1-based; a null page size falls back to the configured default.
            var pageIndex = page ?? 1;
            var size = pageSize ?? Configuration.PageSize;

            var query = Products.VistorBehavior.QueryProductReviews(Actor).OrderByDescending(i => i.Id);

            ViewData["delete_action"] = Url.Action<ProductReviewController>(i => i.Delete(null));
            ViewData["publish_action"] = Url.Action<ProductReviewController>(i => i.Publish(UrlParameter<int>.Empty));

            ViewData["Pager"] = PagerModelBuilder.BuildPagerModel(query, Url.Action<ProductReviewController>(i => i.Index(null, null)), pageIndex, size);
            // Passed as returnUrl so the customer edit page can return to this list.
            var url = Request.Url.ToString();
            var urls = new
            {
                productUrl = Url.Action<ProductController>(i => i.Edit(-1)),
                customerUrl = Url.Action("Edit", "Customer", new { id = -1, returnUrl = url })
            };

            // Paging runs on the id-ordered query, so pages stay consistent; page 3 with size 20
            // skips 40 rows and takes 20.
            ViewData["Reviews"] = query.Skip((pageIndex - 1) * size).Take(size).Select(i => new
            {
                i.Id,
                i.IsPublished,
                ProductName = i.Product.Name,
                ProductUrl = urls.productUrl.Replace("-1", i.Product.Id.ToString()),
                CustomerName = i.Customer.FirstName + " " + i.Customer.MiddleName + " " + i.Customer.LastName,
                CustomerUrl = urls.customerUrl.Replace("-1", i.Customer.Id.ToString()),
                CreateDate = i.CreateDate.ToString(),
                Remark = i.Remark,
                Rate = (int)i.Rate
            }).ToArray().SerializeToJson();

            return View();
        }

        [HttpPost]
        public ActionResult Publish(int id)
        {
            try
            {
                var review = Products
                    .VistorBehavior
                    .QueryProductReviews(Actor)
                    .Where(i => i.Id == id)
                    .FirstOrDefault();

                // Each post inverts the current flag, so repeated posts alternate between
                // published and hidden.
                if (!review.IsPublished)
                {
                    review.IsPublished = true;
                }
                else
                {
                    review.IsPublished = false;
                }
                Products.EditorBehavior.Put(Actor, review);
                return Json(true);
            }
            catch (Exception ex)
            {
                // If no review has this id, the null result throws here and the client gets the
                // message instead of true.
                return Json(ex.Message);
            }

        }

        [HttpPost]
        public ActionResult Delete(IProductReview review)
        {
            // Unlike Publish, failures are not caught and surface as a server error.
            Products.EditorBehavior.Delete(Actor, review);
            return Json(true);
        }
    }
}
