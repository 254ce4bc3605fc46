/*
 * Admin-only MVC controller for the settings row that belongs to one promotion rule. GET Index
 * loads that row, or builds a blank one keyed to the rule id. It then fills ViewData with the
 * chosen product's name, the reduce-type select list and the product search URL. POST Index
 * validates the posted values, inserts or updates the row through the Context from
 * Services.Current, and answers with JSON holding either an error or a redirect url. SearchProduct
 * returns one page of products as JSON and marks the one named in the ProductId request value.
 */
#region Telnoren.Commerce.Promotions.DiscountByProduct.Controllers.DiscountByProductController
#region using directives
using System;
using System.Linq;
using System.Data;
using Telnoren.Web.Mvc;
using Telnoren.Web.Mvc.Paging;
using System.Web.Mvc;
using Telnoren.Commerce.AddIn;
using Telnoren.IoC;
using Telnoren.Globalization;
using Telnoren.Commerce.Promotions.DiscountByProduct.Models;

#endregion
namespace Telnoren.Commerce.Promotions.DiscountByProduct.Controllers
{
    [Authorize(Roles = "Administrator")]
    public class DiscountByProductController : Controller
    {
        public ActionResult Index(int id)
        {
            // Both stay null for a rule that has no saved row, so the page shows no product and no
            // reduce type selected.
            int? reduceType = null, selectedProduct = null;
            var promotion = Services.Current.Find(id);
            if (promotion == null)
            {
                promotion = new Promotion_DiscountByProduct
                {
                    DiscountRuleId = id
                };
            }
            else
            {
                reduceType = promotion.ReduceType;
                selectedProduct = promotion.ProductId;
            }
            // A saved product that no longer exists in the repository shows as not selected.
            if (selectedProduct.HasValue && !ContextContainer.Current.Resolve<IProductRepository>().Products.Any(p => p.Id == selectedProduct.Value))
            {
                selectedProduct = null;
            }
            if (selectedProduct.HasValue)
            {
                // Reached only after the Any check above found the product, so First has a match
                // to return.
                ViewData["SelectedProductName"] = ContextContainer.Current.Resolve<IProductRepository>().Products.Where(p => p.Id == selectedProduct.Value).First().Name;
                ViewData["SelectedProduct"] = selectedProduct.Value;
            }
            else
            {
                ViewData["SelectedProductName"] = "Not Selected".Localize();
                ViewData["SelectedProduct"] = null;
            }

            // A null reduceType is compared as -1 inside the helper, so no list item is marked
            // selected.
            ViewData["ReduceType"] = EnumHelper.ConvertEnumToSelectListItem<ReduceType>(reduceType);
            ViewData["SearchProductAction"] = Url.Action("SearchProduct");
            return View(promotion);
        }

        [HttpPost]
        public ActionResult Index(Promotion_DiscountByProduct promotion, string next)
        {
            // "prev" returns to the rule's edit page without validating or saving anything.
            if (next == "prev")
            {
                return Json(new { url = Url.Action("Edit", "PromotionRule", new { id = promotion.DiscountRuleId }) });
            }
            // A fee must be above zero, and a percent is a fraction from 0 to 1 inclusive. For
            // example, ByPercent with 1.5 is rejected, while 0.15 (15%) passes. A ReduceType other
            // than 1 or 2 skips both checks.
            if (promotion.ReduceType == (int)ReduceType.ByFee && promotion.ReduceValue <= 0)
            {
                return Json(new { error = "Please enter a valid discount fee" });
            }
            else if (promotion.ReduceType == (int)ReduceType.ByPercent && (promotion.ReduceValue < 0 || promotion.ReduceValue > 1))
                return Json(new { error = "Please enter a valid discount fee" });
            else
            {
                // A ProductId of 0 or less means no product was picked.
                if (promotion.ProductId < 1)
                    return Json(new { error = "Please choose a product" });

                // The stored row is loaded, and only three posted fields are copied onto it, so
                // the posted object itself is never attached to the context.
                var settings = (from d in Services.Current.DataContext.Promotion_DiscountByProducts
                                where d.DiscountRuleId == promotion.DiscountRuleId
                                select d).FirstOrDefault();
                if (settings == null)
                {
                    settings = new Promotion_DiscountByProduct
                    {
                        DiscountRuleId = promotion.DiscountRuleId
                    };
                    Services.Current.DataContext.Promotion_DiscountByProducts.InsertOnSubmit(settings);
                }
                settings.ProductId = promotion.ProductId;
                settings.ReduceType = promotion.ReduceType;
                settings.ReduceValue = promotion.ReduceValue;

                // Commits the insert or the update in one submit.
                Services.Current.DataContext.SubmitChanges();
            }
            return Json(new { url = Url.Action("Index", "PromotionRule") }); 
        }
         

        public ActionResult SearchProduct(int? page)
        {
            int selectedProduct = 0;
            // A missing or unparsable ProductId leaves 0, and the Selected test below then marks
            // nothing.
            int.TryParse(Request["ProductId"], out selectedProduct);

            var repo = ContextContainer.Current.Resolve<IProductRepository>();
            // A null page means the first page, and Configuration.PageSize sets the page size.
            var productList = repo.Products.ToPagedList(page ?? 1, Configuration.PageSize);

            // AllowGet is required because this action serves GET requests, and MVC refuses JSON
            // results on GET without it.
            return Json(new
            {
                Product = productList.Select(p => new
                {
                    Id = p.Id,
                    Name = p.Name,
                    Selected = selectedProduct > 0 ? selectedProduct == p.Id : false
                }).ToArray(),
                TotalItemCount = productList.TotalItemCount,
                TotalPageCount = productList.TotalPageCount,
                PageSize = productList.PageSize,
                PageIndex = productList.CurrentPageIndex
            }, JsonRequestBehavior.AllowGet);
        }
 
    }
}

#endregion
