/*
 * Brand extension methods that change a brand's visibility in a product type or build URLs for its
 * logo. Exclude and Include resolve a transaction context and the brand repository from the
 * current IoC context container, make one repository call and then commit. The URL builders join
 * the configured root path, image folder and brand logo folder with the URL-encoded logo file
 * name. The thumbnail variant also reads shop settings to insert the thumbnail folder name, and
 * both return a fixed placeholder path when the brand has no logo.
 */
using System;
using Telnoren.Commerce.Contexts;
using Telnoren.Commerce;

namespace Telnoren.Commerce
{
    public static class BrandCommand
    {
        /// <summary>
        /// Make a brand will not display in a product type
        /// </summary>
        public static void Exclude(this IBrand brand, IProductType productType)
        {
            // If the repository call throws, Commit is skipped and the context is only disposed at
            // the end of the using block.
            using (var context = Telnoren.IoC.ContextContainer.Current.Resolve<Telnoren.Domain.TransactionContext>())
            {
                var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IBrandRepository>();
                repo.Exclude(brand, productType);
                context.Commit();
            }
        }

        /// <summary>
        /// Make a brand display in a product type
        /// </summary>
        public static void Include(this IBrand brand, IProductType productType)
        {
            using (var context = Telnoren.IoC.ContextContainer.Current.Resolve<Telnoren.Domain.TransactionContext>())
            {
                var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IBrandRepository>();
                repo.Include(brand, productType);
                context.Commit();
            }
        }

        /// <summary>
        /// Get brand logo full URL
        /// </summary>
        public static string BuildLogoUrl(this IBrand brand)
        {
            if (!string.IsNullOrEmpty(brand.Logo))
            {
                // Backslashes in the root path become forward slashes so that a file-system style
                // root still yields a URL path. Only the file name is URL-encoded, so a logo named
                // "a b.png" ends in "a+b.png".
                return Configuration.AppRootPath.Replace("\\", "/") + Configuration.ImageFolderName + "/" + Configuration.BrandLogoFolder + "/" + System.Web.HttpUtility.UrlEncode(brand.Logo);
            }
            else
            {
                // A null or empty logo gets a root-relative placeholder that does not use
                // AppRootPath.
                return "/images/no-image.png";
            }
        }


        /// <summary>
        /// Get brand thumbnail logo full URL
        /// </summary>
        public static string BuildThubmailLogoUrl(this IBrand brand)
        {
            if (!string.IsNullOrEmpty(brand.Logo))
            {
                // A new ServiceHost acts as the visitor that reads shop settings, and the
                // thumbnail name from those settings becomes a subfolder between the logo folder
                // and the file name.
                var context = new ServiceHost();
                var shopSettings = Telnoren.Commerce.Contexts.ShopSettings.VistorBehavior.GetShopSettings(context);
                return Configuration.AppRootPath.Replace("\\", "/") + Configuration.ImageFolderName + "/" + Configuration.BrandLogoFolder + "/" + shopSettings.ImageSettings.Thumbnail.Name + "/" + System.Web.HttpUtility.UrlEncode(brand.Logo);
            }
            else
            {
                return "/images/no-image.png";
            }
        }
    }
}
