/*
 * Exported through MEF as an area registration, it adds the route that reaches the settings
 * controller under the Commerce area.
 */
using Telnoren.Commerce.Promotions.DiscountByCategory.Models;
using System;

namespace Telnoren.Commerce.Promotions.DiscountByCategory
{
    [System.ComponentModel.Composition.Export(typeof(System.Web.Mvc.AreaRegistration))]
    public class DiscountRegistration : System.Web.Mvc.AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "Commerce";
            }
        }
        public override void RegisterArea(System.Web.Mvc.AreaRegistrationContext context)
        {
            // The route name and URL pattern share one path; e.g.
            // commerce/shop/promotions/extensions/discountbycategory/12 maps to
            // DiscountByCategory.Index with id 12.
            context.MapRoute(
                "commerce/shop/promotions/extensions/discountbycategory",
                "commerce/shop/promotions/extensions/discountbycategory/{id}",
                new { controller = "DiscountByCategory", action = "Index", id = System.Web.Mvc.UrlParameter.Optional, area = AreaName }
            );
        }
    }
}
