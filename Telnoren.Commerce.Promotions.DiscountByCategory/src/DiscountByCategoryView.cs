/*
 * Gives the promotion engine its view hooks: Settings sends the browser to the settings
 * controller's Index for the given rule id, and Index returns null.
 */
using System;
using  System.Web.Mvc;

namespace Telnoren.Commerce.Promotions.DiscountByCategory
{
    public class DiscountByCategoryView : Controller, Telnoren.Commerce.AddIn.IPromotionViews
    {
        public RedirectToRouteResult Index()
        {
            return null;
        }

        public RedirectToRouteResult Settings(IPromotionRule rule)
        {
            return RedirectToAction("Index", "DiscountByCategory", new { @id = rule.Id });
        }
    }
}
