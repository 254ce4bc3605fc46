namespace Telnoren.Commerce
{
    public static class ProductImageCommand
    {
        /// <summary>
        /// URL of the image in the shop's "Cart" size, under the given image folder.
        /// </summary>
        public static string CartUrl(this IProductImage image, string folder)
        {
            var shopSettings = Telnoren.Commerce.Contexts.ShopSettings.VistorBehavior.GetShopSettings(new ServiceHost());
            return Configuration.FindImageUrlBase(folder, shopSettings.ImageSettings.Cart.Name) + System.Web.HttpUtility.UrlEncode(image.Name);
        }

        /// <summary>
        /// URL of the image in the shop's "Detail" size, under the given image folder.
        /// </summary>
        public static string DetailUrl(this IProductImage image, string folder)
        {
            var shopSettings = Telnoren.Commerce.Contexts.ShopSettings.VistorBehavior.GetShopSettings(new ServiceHost());
            return Configuration.FindImageUrlBase(folder, shopSettings.ImageSettings.Detail.Name) + System.Web.HttpUtility.UrlEncode(image.Name);
        }
    }
}
