/*
 * Serves the administrator page that edits one rule's discount-by-category settings. The GET
 * action loads the rule's saved row through Services.Current, or starts a blank one. It then fills
 * ViewData with a tree of top-level categories, with the saved category marked, and with the
 * reduce-type options. The POST action checks the posted values, then updates or inserts the row
 * and answers with JSON holding either an error message or a redirect URL for the client to
 * follow.
 */
using Telnoren.Commerce.Promotions.DiscountByCategory.Models;
using Telnoren.IoC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Telnoren.Commerce.Promotions.DiscountByCategory.Controllers
{
    [Authorize(Roles = "Administrator")]
    public class DiscountByCategoryController : Controller
    {
        public ActionResult Index(int id) // Rule ID
        {
            int? reduceType = null;
            ICategory selectCategory = null;
            var promotion = Services.Current.Find(id);
            // When no row is saved yet, the view gets a new unsaved object carrying only the rule
            // id, and reduceType stays null so no option is preselected.
            if (promotion == null)
            {
                promotion = new Promotion_DiscountByCategory { DiscountRuleId = id };
            }
            else
            {
                reduceType = promotion.ReduceType;
                // Only the Id is set on this category, because CreateBindingCategories matches
                // selections by Id alone.
                selectCategory = ObjectContainer.CreateInstance<ICategory>();
                selectCategory.Id = promotion.CategoryId;
            }

            var repoCategory = ContextContainer.Current.Resolve<ICategoryRepository>();
            // Only root categories are passed in; their descendants are reached through Children
            // in the recursive build.
            var categories = repoCategory.Categories.Where(c => c.Parent == null);
            this.ViewData["CategoryContainerID"] = "CategoryId";
            this.ViewData["BindingCategories"] =
                CreateBindingCategories(categories, (selectCategory == null)
                    ? null
                    : new ICategory[] { selectCategory });

            this.ViewData["ReduceType"] = EnumHelper.ConvertEnumToSelectListItem<ReduceType>(reduceType);
            return View(promotion);
        }

        [HttpPost]
        public ActionResult Index(Promotion_DiscountByCategory promotion, string next)
        {
            // Going back skips validation and saving entirely.
            if (next == "prev")
            {
                return Json(new { redirect = Url.Action("Edit", "PromotionRule", new { id = promotion.DiscountRuleId }) });
            }
            // A fee must be above zero, and a percent must be a fraction from 0 through 1
            // inclusive, so 0.15 means 15 percent; a ReduceType with any other value passes both
            // of these checks.
            if (promotion.ReduceType == (int)ReduceType.ByFee && promotion.ReduceValue <= 0)
            {
                return Json(new { error = "Please enter a valid discount fee" });
            }
            else if (promotion.ReduceType == (int)ReduceType.ByPercent && (promotion.ReduceValue < 0 || promotion.ReduceValue > 1))
            {
                return Json(new { error = "Please enter a valid discount fee" });
            }
            else if (promotion.CategoryId < 1)
            {
                return Json(new { error = "Please choose a category" });
            }
            else
            {
                // Reads, inserts and submits go through separate Services.Current calls, so this
                // relies on each call giving the same DataContext, which tracks the loaded or
                // inserted row.
                var settings = Services.Current.DataContext.Promotion_DiscountByCategories
                        .Where(d => d.DiscountRuleId == promotion.DiscountRuleId)
                        .FirstOrDefault();

                // DiscountRuleId is the primary key, so a missing row is inserted and an existing
                // one is updated in place rather than duplicated.
                if (settings == null)
                {
                    settings = new Promotion_DiscountByCategory
                    {
                        DiscountRuleId = promotion.DiscountRuleId
                    };
                    Services.Current.DataContext.Promotion_DiscountByCategories.InsertOnSubmit(settings);
                }

                settings.ReduceType = promotion.ReduceType;
                settings.ReduceValue = promotion.ReduceValue;
                settings.CategoryId = promotion.CategoryId;
                Services.Current.DataContext.SubmitChanges();
                return Json(new { redirect = Url.Action("Index", "PromotionRule") });
            }
        }
        /// <summary>
        /// Builds the checkbox tree recursively: each category becomes a BindingCategory whose
        /// Children are built the same way from its own children. Because Select is lazy, each
        /// level is built only when it is enumerated. Null or empty input yields an empty sequence,
        /// which also ends the recursion at leaves.
        /// </summary>
        private IEnumerable<BindingCategory> CreateBindingCategories(
            IEnumerable<ICategory> categories,
            IEnumerable<ICategory> selectedCategories, ICategory removeCategory = null)
        {
            if (categories != null && categories.Count() > 0)
            {
                // The removed category is filtered out at every level, since the same value is
                // passed down each recursive call, and its subtree goes with it.
                if (removeCategory != null)
                {
                    categories = categories.Where(c => c.Id != removeCategory.Id);
                }

                if (selectedCategories == null || selectedCategories.Count() == 0)
                {
                    return categories.Select(c => new BindingCategory
                    {
                        ID = c.Id,
                        Name = c.Name,
                        Selected = "", // Not select
                        Children = CreateBindingCategories(c.Children, selectedCategories, removeCategory)
                    });
                }
                else
                {
                    // Selected is "checked" when any selected category shares this Id and empty
                    // otherwise; e.g. with saved CategoryId 7, only the node with Id 7 is checked,
                    // at whatever depth it sits.
                    return categories.Select(c => new BindingCategory
                    {
                        ID = c.Id,
                        Name = c.Name,
                        Selected = (selectedCategories.Where(sc => sc.Id == c.Id).Count() > 0) ? "checked" : "",
                        Children = CreateBindingCategories(c.Children, selectedCategories, removeCategory)
                    });
                }
            }
            else
            {
                return Enumerable.Empty<BindingCategory>();
            }
        }
    }
}
