/*
 * Serves a product detail page plus JSON endpoints for the product's questions and reviews. The
 * detail action first checks that the product has sale items. It then loads the product's
 * categories and the product through service classes, and turns the product's sales into price,
 * stock and delivery-day ranges. Action URLs and the visitor's name and email go into ViewData.
 * When the route carries an order id, that order is offered for review only after a chain of
 * customer and order checks passes. The question and review posts stamp the current time and hand
 * the model to EditorBehavior.Post.
 */
using Telnoren.Web.Mvc;
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web;
using Telnoren.Connect;
using Telnoren.Commerce;
using Telnoren.Commerce.Services;
using Telnoren.IoC;
using Telnoren.Commerce.Contexts.Products;

namespace Telnoren.Web.Controllers
{
    public class ProductController : ControllerBase
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult View(int id, int? page)
        {
            // Returns 404 unless the product query finds this id with at least one sale item.
            if (!Actor.QueryProducts().Any(i => i.Id == id && i.SaleItems.Any()))
            {
                return HttpNotFound();
            }
            BindViewData();

            var categoryService = new CategoryService();
            // Of the categories holding this product, the one with the fewest children is chosen,
            // so a leaf with 0 children wins over a parent with 3. FirstOrDefault passes null to
            // Select when there are no categories.
            var root = categoryService.GetCategoriesByProductId(id).OrderBy(i => i.Children.Count()).FirstOrDefault();
            Select(root);

            var productService = new ProductService();
            var product = productService.GetProductById(id);
            // Each range reads "min - max" over all sales, formatted here with the current
            // culture's currency format. Two sales priced 5 and 12 give the lowest then the
            // highest price, and a single sale repeats the same value on both sides.
            var price = product.Sales.Min(i => i.Price).ToString("C") + " - " + product.Sales.Max(i => i.Price).ToString("C");
            var stock = product.Sales.Min(i => i.Stock) + " - " + product.Sales.Max(i => i.Stock);
            var leadTime = product.Sales.Min(s => s.DeliveryDays) + " - " + product.Sales.Max(s => s.DeliveryDays);

            ViewData["AddCartAction"] = Url.Action<CartController>(m => m.Add(UrlParameter<int>.Empty, UrlParameter<int>.Empty));
            ViewData["QuestionAction"] = Url.Action("Question", new
            {
                productId = product.Id
            });
            ViewData["ReviewAction"] = Url.Action("Review", new
            {
                productId = product.Id
            });
            // Anonymous visitors get empty strings for both name and email.
            ViewData["Username"] = Request.IsAuthenticated ? ViewBag.LoggedName : string.Empty;
            ViewData["UserEmail"] = Request.IsAuthenticated ? ContextContainer.Current.Resolve<User>().Email : string.Empty;

            // ViewData["Order"] is set only when every check below passes. The route must hold a
            // positive integer order id, and the resolved user must map to a customer with an id
            // above zero. The order must be found for that customer and this product in
            // DeliveryCompleted status. The customer must also have no existing review tied to
            // that order.
            if (RouteData.Values.Keys.Contains("orderid"))
            {
                var orderIdText = RouteData.Values["orderid"].ToString();
                var orderId = 0;
                if (int.TryParse(orderIdText, out orderId) && orderId > 0)
                {
                    var user = ContextContainer.Current.Resolve<User>();
                    if (null != user)
                    {
                        var customer = Telnoren.Commerce.UserAction.GetCustomer(user);
                        if (null != customer && customer.Id > 0)
                        {
                            var orderService = new OrderService();
                            var order = orderService.GetOrderForReview(orderId, customer.Id, product.Id, OrderStatus.DeliveryCompleted);
                            if (null != order)
                            {
                                var count = product.Reviews.Count(r => r.Customer.Id == customer.Id && r.Order.Id == orderId);
                                if (count == 0)
                                {
                                    ViewData["Order"] = order;
                                }
                            }
                        }
                    }
                }
            }
            // Reviews and QuestionCount cover every entry, while PublishedReviewCount counts only
            // published reviews. SkuAlias is what the view receives as the out-of-stock message.
            return View(new
            {
                Price = price,
                Stock = stock,
                LeadTime = leadTime,
                ProductId = product.Id,
                Brand = product.BrandName,
                BrandUrl = Url.Action<BrandController>(m => m.Index(product.BrandId, null, null)),
                Description = product.Description,
                PicUrl = GetProductImages(product),
                Name = product.Name,
                Questions = product.Questions,
                QuestionCount = product.Questions.Length,
                Reviews = product.Reviews,
                PublishedReviewCount = product.Reviews.Where(r => r.IsPublished).Count(),
                Specification = product.Specification,
                Sales = product.Sales,
                OutOfStockMessage = product.SkuAlias
            });
        }

        /// <summary>
        /// Falls back to a one-element array holding the configured placeholder image when the
        /// product, or its image list, is null or empty.
        /// </summary>
        private string[] GetProductImages(Product product)
        {
            if (null == product || null == product.Images || product.Images.Length <= 0)
            {
               return new string[]{Configuration.ImageNotAvailable_Detail};
            }
            return product.Images;
        }

        [HttpPost]
        public ActionResult Question(IProductQuestion model)
        {
            // The question date is stamped on the server and overwrites any posted value.
            model.QuestionDate = DateTime.Now;
            var host = new ServiceHost();
            EditorBehavior.Post(host, model);
            return Json(true);
        }

        public ActionResult Question(int productId, int? page)
        {
            // Returns one page of ten questions as JSON, with page passed through as given, null
            // included.
            var productService = new ProductService();
            return Json(productService.GetProductQuestions(productId, page, 10), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult Review(IProductReview review)
        {
            // The customer comes from the resolved current user, not from the posted data, and the
            // creation time is stamped on the server.
            var customer = UserAction.GetCustomer(ContextContainer.Current.Resolve<User>());
            review.CreateDate = DateTime.Now;
            review.Customer = customer;
            var host = new ServiceHost();
            EditorBehavior.Post(host, review);
            return Json(true);
        }

        public ActionResult Review(int productId, int? page)
        {
            var productService = new ProductService();
            return Json(productService.GetProductReviews(productId, page, 10), JsonRequestBehavior.AllowGet);
        }

        protected override void Execute(RequestContext requestContext)
        {
            base.Execute(requestContext);
        }
    }
}
