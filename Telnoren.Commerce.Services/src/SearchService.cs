/*
 * Searches the products visible to the Actor and returns one SaleProduct row per sale item. The
 * steps run in order: an optional category narrows the product set, then a name substring filter,
 * then a sort. Name sorts order the products before they are flattened, and price sorts order the
 * flattened rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.Contexts.Categories;
using Telnoren.Commerce.Categories;
using Telnoren.Commerce.Contexts.Products;
using Telnoren.Commerce.Products;
using Telnoren.Connect.Events;
using Telnoren.Connect.Contracts;
using Telnoren.Connect;
using Telnoren.Commerce.Collections;

namespace Telnoren.Commerce.Services
{
    public class SearchService : ServiceBase
    {
        public IEnumerable<SaleProduct> Search(int? category, string query, string sort)
        {
            var products = Telnoren.Commerce.Contexts.Products.VistorBehavior
                               .QueryProducts(Actor);

            if (category.HasValue)
            {
                IQueryable<ICategory> categories = Telnoren.Commerce.Contexts.Categories.VistorBehavior
                                     .QueryCategories(Actor);

                var selectedCategory = categories.Where(i => i.Id == category.Value)
                                                 .FirstOrDefault();
                // An unknown or hidden category id leaves the full visible product set in place
                // instead of returning nothing.
                if (selectedCategory != null)
                {
                    // The category's own Products replace the actor's query from here on.
                    products = selectedCategory.Products;
                }
            }

            // A query that is empty or only whitespace applies no name filter.
            if (!string.IsNullOrWhiteSpace(query))
            {
                products = products.Where(i => i.Name.Contains(query));
            }

            // Null means no price sort, true means low to high, and false means high to low.
            bool? priceAscending = null;
            if (!string.IsNullOrWhiteSpace(sort))
            {
                // Keys match case-insensitively, so "NameAZ" hits nameaz; an unrecognised key
                // leaves the order unchanged.
                switch (sort.ToLower())
                {
                    case "nameaz":
                        products = products.OrderBy(i => i.Name);
                        break;
                    case "nameza":
                        products = products.OrderByDescending(i => i.Name);
                        break;
                    case "pricelh":
                        priceAscending = true;
                        break;
                    case "pricehl":
                        priceAscending = false;
                        break;
                }
            }
            // Products are ordered before being flattened, so the variants follow their product's
            // name order. Prices belong to the sale items, so the price sorts order the rows.
            var rows = products.SelectMany(i => i.SaleItems)
                    .Select(i => new SaleProduct
                    {
                        ProductId = i.Product.Id,
                        Price = i.RetailPrice,
                        Name = i.Product.Name,
                        Thumbnail = i.Product.ProductImages
                            .OrderByDescending(m => m.CoverImage)
                            .Select(m => m.Name)
                            .FirstOrDefault(),
                    });
            if (priceAscending.HasValue)
            {
                // Only the two price keys reach this step; for pricelh, rows priced 30, 10, 20
                // come out as 10, 20, 30.
                rows = priceAscending.Value ? rows.OrderBy(i => i.Price) : rows.OrderByDescending(i => i.Price);
            }
            // Nothing has run yet; the query executes when the caller enumerates the result.
            return rows.AsEnumerable();
        }
    }
}
