using System;
using System.Collections.Generic;
using System.Linq;

namespace Telnoren.Commerce
{
    public static class CategoryCommand
    {
        /// <summary>
        /// Get category thumbnail photo full URL
        /// </summary>
        public static string BuildThubmailPhotoUrl(this ICategory category)
        {
            // Like the brand logo: without a photo the placeholder image is given.
            if (!string.IsNullOrEmpty(category.Photo))
            {
                var shopSettings = Telnoren.Commerce.Contexts.ShopSettings.VistorBehavior.GetShopSettings(new ServiceHost());
                return Configuration.FindImageUrlBase(Configuration.CategoryPhotoFolder, shopSettings.ImageSettings.Thumbnail.Name) + System.Web.HttpUtility.UrlEncode(category.Photo);
            }
            else
            {
                return Configuration.ImageNotAvailable_Thumbnail;
            }
        }

        /// <summary>
        /// Moves the stored category (found by Id) under the parent (found by Id), or to the top
        /// level when parent is null. A category cannot go under itself or one of its own
        /// descendants, as that would cut the branch off the tree.
        /// </summary>
        public static void MoveTo(this ICategory category, ICategory parent)
        {
            var host = new ServiceHost();
            var categories = Telnoren.Commerce.Contexts.Categories.VistorBehavior.QueryCategories(host);
            var id = category.Id;
            var stored = categories.Where(i => i.Id == id).FirstOrDefault();
            if (stored == null)
            {
                throw new KeyNotFoundException("Category: " + id);
            }

            ICategory storedParent = null;
            if (parent != null)
            {
                var parentId = parent.Id;
                storedParent = categories.Where(i => i.Id == parentId).FirstOrDefault();
                if (storedParent == null)
                {
                    throw new KeyNotFoundException("Category: " + parentId);
                }
                for (var ancestor = storedParent; ancestor != null; ancestor = ancestor.Parent)
                {
                    if (ancestor.Id == stored.Id)
                    {
                        throw new InvalidOperationException("A category cannot be moved under itself or one of its subcategories.");
                    }
                }
            }

            stored.Parent = storedParent;
            Telnoren.Commerce.Contexts.Categories.EditorBehavior.Put(host, stored);
        }
    }
}
