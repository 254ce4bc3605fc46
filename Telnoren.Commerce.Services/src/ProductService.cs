/*
 * Builds read-only product views for a storefront from the product, category, brand and
 * shop-settings queries, each scoped to the inherited Actor. The listing methods flatten products
 * into one SaleProduct row per sale item, carrying that item's retail price and the name of a
 * preferred image, then sort and page the rows. GetProductById projects a single product with its
 * sale items, variations, specification fields, questions and reviews, and finishes the sale names
 * in memory. The question and review methods call GetProductById and page the arrays it returns,
 * so each call reloads the whole product. The class declares no fields, so calls share no state of
 * their own.
 */
using Telnoren.Commerce.Conditions;
using Telnoren.Commerce.Contexts.Products;
using Telnoren.Commerce.Metadata;
using Telnoren.Commerce.Products;
using Telnoren.Web.Url;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Telnoren.Commerce.Services
{
    /// <summary>
    /// The three listing methods return sequences whose row query runs only when the caller
    /// enumerates them, while GetProductById runs its query before returning.
    /// </summary>
    public class ProductService : ServiceBase
    {

        /// <summary>
        /// Newest sale items come first, judged by descending sale item Id, so with top = 5 the
        /// five highest Ids are returned; a product with several recent sale items can fill more
        /// than one of those rows. Its images are ordered by CoverImage descending and the first
        /// name is taken, so Thumbnail is null for a product with no images.
        /// </summary>
        public IEnumerable<SaleProduct> GetLatestProducts(int top)
        {
            var latestSaleProducts = from i in VistorBehavior.QueryProducts(Actor).SelectMany(i => i.SaleItems)
                                     orderby i.Id descending
                                     select new SaleProduct
                                     {
                                         ProductId = i.Product.Id,
                                         Name = i.Product.Name,
                                         Price = i.RetailPrice,
                                         Thumbnail = (from m in i.Product.ProductImages.OrderByDescending(m => m.CoverImage)
                                                      select m.Name).FirstOrDefault()
                                     };
            // A top of 0 yields an empty result.
            return latestSaleProducts.Take(top).AsEnumerable();
        }

        public IEnumerable<SaleProduct> GetProductsByCategoryId(int id, ProductSortType sort = ProductSortType.NameByAsc, int? pageIndex = null, int? pageSize = null)
        {
            // Missing paging arguments fall back to page 1 of 20 rows, so the later null test
            // always passes and paging is skipped only when pageIndex is zero or negative.
            if (pageIndex == null)
                pageIndex = 1;
            if (pageSize == null)
                pageSize = 20;

            // The category is looked up by id, and its products are flattened into one row per
            // sale item. A product with several sale items therefore appears once per item, each
            // with that item's retail price. An unknown category lists nothing.
            var category = Telnoren.Commerce.Contexts.Categories.VistorBehavior.QueryCategories(Actor).Where(i => i.Id == id).FirstOrDefault();
            if (category == null)
            {
                return Enumerable.Empty<SaleProduct>();
            }
            var query = from i in category.Products.SelectMany(i => i.SaleItems)
                        select new SaleProduct
                        {
                            ProductId = i.Product.Id,
                            Name = i.Product.Name,
                            Price = i.RetailPrice,
                            Thumbnail = (from m in i.Product.ProductImages.OrderByDescending(m => m.CoverImage)
                                         select m.Name).FirstOrDefault()
                        };
            // Rows start in ProductId order, and this order is kept when sort matches none of the
            // four cases below.
            IOrderedQueryable<SaleProduct> rtn = from i in query
                                                 orderby i.ProductId
                                                 select i;
            switch (sort)
            {
                case ProductSortType.NameByAsc:
                    // A second orderby on an ordered query becomes OrderBy, not ThenBy, so the
                    // chosen key replaces ProductId as the primary order.
                    rtn = from i in rtn
                          orderby i.Name
                          select i;
                    break;
                case ProductSortType.NameByDesc:
                    rtn = from i in rtn
                          orderby i.Name descending
                          select i;
                    break;
                case ProductSortType.PriceByAsc:
                    rtn = from i in rtn
                          orderby i.Price
                          select i;
                    break;
                case ProductSortType.PriceByDesc:
                    rtn = from i in rtn
                          orderby i.Price descending
                          select i;
                    break;
                default:
                    break;
            }

            if (pageIndex != null && pageSize != null)
            {
                if (pageIndex.Value > 0)
                {
                    // Page numbers are 1-based: pageIndex 3 with pageSize 20 skips 40 rows and
                    // returns rows 41 to 60. A pageIndex of 0 or less falls through and returns
                    // every row unpaged.
                    return rtn.Skip(pageSize.Value * (pageIndex.Value - 1)).Take(pageSize.Value).AsEnumerable();
                }
            }
            return rtn.AsEnumerable();
        }

        /// <summary>
        /// Follows the same steps as GetProductsByCategoryId using the brand's products: one row
        /// per sale item, ProductId order by default, then the chosen sort and 1-based paging. A
        /// brand id that QueryBrands does not return for the Actor yields an empty sequence.
        /// </summary>
        public IEnumerable<SaleProduct> GetProductsByBrandId(int id, ProductSortType sort = ProductSortType.NameByAsc, int? pageIndex = null, int? pageSize = null)
        {
            if (pageIndex == null)
                pageIndex = 1;
            if (pageSize == null)
                pageSize = 20;

            var brand = Telnoren.Commerce.Contexts.Brands.VistorBehavior.QueryBrands(Actor).Where(i => i.Id == id).FirstOrDefault();
            if (brand == null)
            {
                return Enumerable.Empty<SaleProduct>();
            }
            var query = from i in brand.Products.SelectMany(i => i.SaleItems)
                        select new SaleProduct
                        {
                            ProductId = i.Product.Id,
                            Name = i.Product.Name,
                            Price = i.RetailPrice,
                            Thumbnail = (from m in i.Product.ProductImages.OrderByDescending(m => m.CoverImage)
                                         select m.Name).FirstOrDefault()
                        };
            IOrderedQueryable<SaleProduct> rtn = from i in query
                                                 orderby i.ProductId
                                                 select i;
            switch (sort)
            {
                case ProductSortType.NameByAsc:
                    rtn = from i in rtn
                          orderby i.Name
                          select i;
                    break;
                case ProductSortType.NameByDesc:
                    rtn = from i in rtn
                          orderby i.Name descending
                          select i;
                    break;
                case ProductSortType.PriceByAsc:
                    rtn = from i in rtn
                          orderby i.Price
                          select i;
                    break;
                case ProductSortType.PriceByDesc:
                    rtn = from i in rtn
                          orderby i.Price descending
                          select i;
                    break;
                default:
                    break;
            }
            if (pageIndex != null && pageSize != null)
            {
                if (pageIndex.Value > 0)
                {
                    return rtn.Skip(pageSize.Value * (pageIndex.Value - 1)).Take(pageSize.Value).AsEnumerable();
                }
            }
            return rtn.AsEnumerable();
        }

        public Product GetProductById(int id)
        {
            // This is read once before the query, so the shop-wide default is a plain value inside
            // the projection. A sale item whose DeliveryDays is 0 takes this default; with a
            // default of 3, an item with 0 shows 3 and an item with 5 keeps 5.
            var defaultDeliveryDays = Telnoren.Commerce.Contexts.ShopSettings.VistorBehavior.GetShopSettings(Actor).DefaultDeliveryDays;
            // At most one product matches the id. FirstOrDefault below runs the query and gives
            // null when QueryProducts does not return the product for this Actor.
            var query = from i in VistorBehavior.QueryProducts(Actor)
                        where i.Id == id
                        select new Product
                        {
                            // A product type without a SkuAlias shows the label "SKU". The cast to
                            // int? lets ?? set BrandId to 0 when the brand id comes back null.
                            // Image entries are the URLs ProductImageCommand.DetailUrl builds for
                            // the configured product image folder.
                            Id = i.Id,
                            Name = i.Name,
                            Description = i.Description,
                            SkuAlias = i.ProductType.SkuAlias ?? "SKU",
                            BrandName = i.Brand.Name,
                            BrandId = (int?)i.Brand.Id ?? 0,
                            Images = i.ProductImages.Select(m => ProductImageCommand.DetailUrl(m, Telnoren.Commerce.Configuration.ProductImageFolder)).ToArray(),
                            Sales = i.SaleItems.Select(m => new SaleInfo
                            {
                                Id = m.Id,
                                Stock = m.Stock,
                                Price = m.RetailPrice,
                                Sku = m.SKU,
                                Items = m.ProductVariations.Select(n => new Item
                                {
                                    Name = n.Variation.Name,
                                    Value = n.Value
                                }).ToArray(),
                                DeliveryDays = m.DeliveryDays == 0 ? defaultDeliveryDays : m.DeliveryDays
                            }).ToArray(),
                            Specification = i.ProductCustomFields.Select(m => new SpecInfo
                            {
                                Name = m.CustomField.Name,
                                Value = m.Value
                            }).ToArray(),
                            Questions = (from m in i.ProductQuestions
                                         select new QuestionInfo
                                         {
                                             // Questions are copied in full, including the asker's
                                             // email. Ordering and paging are done later in
                                             // GetProductQuestions.
                                             QuestionBy = m.QuestionBy,
                                             Question = m.Question,
                                             Answer = m.Answer,
                                             AnsweredBy = m.AnsweredBy,
                                             AnswerDate = m.AnswerDate,
                                             QuestionDate = m.QuestionDate,
                                             QuestionEmail = m.QuestionEmail,
                                             Id = m.Id
                                         }).ToArray(),
                            Reviews = (from m in i.ProductReviews
                                       select new ReviewInfo
                                       {
                                           // Unpublished reviews are copied as well. IsPublished
                                           // is carried over so that GetProductReviews can drop
                                           // them.
                                           Id = m.Id,
                                           CreateDate = m.CreateDate,
                                           Customer = m.Customer,
                                           IsPublished = m.IsPublished,
                                           Rate = m.Rate,
                                           Remark = m.Remark,
                                           Order = m.Order
                                       }).ToArray()
                        };
            // The variation values are joined after the query has run: a join inside the
            // projection is not safe under the Mono JIT.
            var product = query.FirstOrDefault();
            if (product != null)
            {
                foreach (var sale in product.Sales)
                {
                    // Each sale's Name joins its variation values with "+", so values Red and XL
                    // give "Red+XL". A sale with no variations gets an empty name.
                    sale.Name = string.Join("+", sale.Items.Select(n => n.Value).ToArray());
                }
            }
            return product;
        }

        /// <summary>
        /// The result shape depends on the outcome. A known product gives an object with Questions,
        /// TotalCount and PageSize, while an unknown product gives an empty QuestionInfo sequence.
        /// </summary>
        public object GetProductQuestions(int productId, int? pageIndex = null, int? pageSize = null)
        {
            // Unlike the listing methods, this method does not check pageIndex, so page numbers
            // must start at 1.
            pageIndex = pageIndex ?? 1;
            pageSize = pageSize ?? 20;
            Product product = GetProductById(productId);
            if (product != null)
            {
                // Newest questions come first. QuestionDate.Value is read unconditionally, so
                // every question needs a date. Dates use the "F" full date/time pattern of the
                // current culture, and an unanswered question gets an empty AnswerDate string.
                var query = from q in product.Questions.OrderByDescending(q => q.QuestionDate)
                            select new
                            {
                                Question = q.Question,
                                QuestionDate = q.QuestionDate.Value.ToString("F"),
                                QuestionBy = q.QuestionBy,
                                AnsweredBy = q.AnsweredBy,
                                Answer = q.Answer,
                                AnswerDate = q.AnswerDate.HasValue ? q.AnswerDate.Value.ToString("F") : string.Empty
                            };

                // TotalCount counts all of the product's questions, not just this page, so a
                // caller can work out the page count: 45 questions at 20 per page means 3 pages.
                // The deferred query is enumerated once for the page and again for the count.
                return new
                {
                    Questions = query.Skip(pageSize.Value * (pageIndex.Value - 1)).Take(pageSize.Value).AsEnumerable(),
                    TotalCount = query.Count(),
                    PageSize = pageSize.Value
                };
            }
            return Enumerable.Empty<QuestionInfo>();
        }

        /// <summary>
        /// Works like GetProductQuestions for reviews, except that only published reviews are
        /// listed and counted, newest first. The customer is shown through
        /// ICustomerAction.FullName.
        /// </summary>
        public object GetProductReviews(int productId, int? pageIndex = null, int? pageSize = null)
        {
            pageIndex = pageIndex ?? 1;
            pageSize = pageSize ?? 20;
            Product product = GetProductById(productId);
            if (product != null)
            {
                var query = from r in product.Reviews.Where(r => r.IsPublished).OrderByDescending(r => r.CreateDate)
                            select new
                            {
                                CreateDate = r.CreateDate.ToString("F"),
                                Customer = ICustomerAction.FullName(r.Customer),
                                Rate = r.Rate,
                                Remark = r.Remark
                            };

                return new
                {
                    Reviews = query.Skip(pageSize.Value * (pageIndex.Value - 1)).Take(pageSize.Value).AsEnumerable(),
                    TotalCount = query.Count(),
                    PageSize = pageSize
                };
            }
            // An unknown product still gives the paged shape, with no reviews and TotalCount 0, so
            // callers can read the same properties either way.
            return new
            {
                Reviews = Enumerable.Empty<ReviewInfo>(),
                PageSize = pageSize.Value,
                TotalCount = 0
            };
        }
    }
}
