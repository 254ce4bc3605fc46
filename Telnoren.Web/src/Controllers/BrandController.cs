/*
 * Shows one page of a brand's products in the requested order, as display-ready items. Index first
 * binds the view data and the brand, then maps the sort key to a ProductSortType. It then fetches
 * the page from ProductService and projects each product into an anonymous object with a formatted
 * price, a thumbnail URL and a detail link.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using Telnoren.Commerce;

using Telnoren.Commerce.Services;
using Telnoren.Web.Mvc;

namespace Telnoren.Web.Controllers
{
    public class BrandController : ControllerBase
    {
        /// <summary>
        /// A null or unrecognised sort key falls to the default case, which gives Featured order. A
        /// missing page means page 1, and the page size comes from Configuration.
        /// </summary>
        public ActionResult Index(int id, int? page, string sort)
        {
            BindViewData();
            BindData(id);

            ProductSortType orderType = ProductSortType.Featured;
            switch (sort)
            {
                case "nameaz": orderType = ProductSortType.NameByAsc; break;
                case "nameza": orderType = ProductSortType.NameByDesc; break;
                case "pricelh": orderType = ProductSortType.PriceByAsc; break;
                case "pricehl": orderType = ProductSortType.PriceByDesc; break;
                default: orderType = ProductSortType.Featured; break;
            }

            var productService = new ProductService();
            var productsToDisplay = productService.GetProductsByBrandId(id, orderType, page ?? 1, Configuration.PageSize)
                                      .Select(i =>
                                      {                                         
                                          var productId = i.ProductId;
                                          var productName = i.Name;
                                          // The "C" format uses the current thread culture's
                                          // currency symbol and decimals.
                                          var productPrice = i.Price.ToString("C");
                                          var productThumbnail = CombineThumbnailImageUrl(i.Thumbnail);
                                          var productDetailUrl = Url.Action<ProductController>(m => m.View(i.ProductId, null));

                                          return new { productId, productName, productPrice, productThumbnail, productDetailUrl };
                                      }
                        ).AsEnumerable();
            return View(productsToDisplay);
        }

        private void BindData(int id)
        {
            // When no brand matches the id, FirstOrDefault gives null, and that null is what gets
            // passed to Select.
            IBrand brand = Telnoren.Commerce.Contexts.Brands.VistorBehavior.QueryBrands(this.Actor).FirstOrDefault(i => i.Id == id);
            Select(brand);
        }
       
        /// <summary>
        /// Returns the placeholder image URL when no thumbnail name is given; otherwise it appends
        /// the name to the base URL of the product thumbnail folder.
        /// </summary>
        private string CombineThumbnailImageUrl(string thumbnailName)
        {
            if (!string.IsNullOrEmpty(thumbnailName))
            {
                return Configuration.FindImageUrlBase(Configuration.ProductImageFolder, "Thumnail") + thumbnailName;
            }
            else
            {
                return Configuration.ImageNotAvailable_Thumbnail;
            }
        }
    }
}
