/*
 * IPromotionViews implementation that sends the host to this add-in's settings page. Settings
 * redirects there with the rule id, and Index returns null.
 */
#region using directives

using System;
using System.Web.Mvc;
using Telnoren.IoC;
using Telnoren.Commerce.AddIn;
using Telnoren.Web.Mvc.Paging;

#endregion

namespace Telnoren.Commerce.Promotions.DiscountByProduct
{
    public class DiscountByProductView : Controller, IPromotionViews
    {
        public RedirectToRouteResult Index()
        {
            return null;
        } 

        public RedirectToRouteResult Settings(IPromotionRule rule)
        {
            // The id value becomes the controller's Index(int id) argument.
            return RedirectToAction("Index", "DiscountByProduct", new { id = rule.Id });
        }
    }
}
