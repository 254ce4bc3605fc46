using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Services;
using Telnoren.Web.Mvc;

namespace Telnoren.Web.Controllers
{
    /// <summary>
    /// The product rows of the home, category and search pages, in the shape Brand/Index shows them.
    /// </summary>
    internal static class ProductListExtensions
    {
        /// <summary>
        /// The sort names of the listing links: nameaz, nameza, pricelh, pricehl; anything else keeps
        /// the shop's own order.
        /// </summary>
        public static ProductSortType ToSortType(string sort)
        {
            switch (sort)
            {
                case "nameaz": return ProductSortType.NameByAsc;
                case "nameza": return ProductSortType.NameByDesc;
                case "pricelh": return ProductSortType.PriceByAsc;
                case "pricehl": return ProductSortType.PriceByDesc;
                default: return ProductSortType.Featured;
            }
        }

        public static IEnumerable<object> ToListItems(this IEnumerable<SaleProduct> products, UrlHelper url, IVistor actor)
        {
            var thumbnailSize = Telnoren.Commerce.Contexts.ShopSettings.VistorBehavior.GetShopSettings(actor).ImageSettings.Thumbnail.Name;
            return products.Select(i =>
            {
                var productId = i.ProductId;
                var productName = i.Name;
                var productPrice = i.Price.ToString("C");
                var productThumbnail = string.IsNullOrEmpty(i.Thumbnail)
                                           ? Configuration.ImageNotAvailable_Thumbnail
                                           : Configuration.FindImageUrlBase(Configuration.ProductImageFolder, thumbnailSize) + i.Thumbnail;
                var productDetailUrl = url.Action<ProductController>(m => m.View(i.ProductId, null));

                return (object)new { productId, productName, productPrice, productThumbnail, productDetailUrl };
            }).ToList();
        }
    }
}
