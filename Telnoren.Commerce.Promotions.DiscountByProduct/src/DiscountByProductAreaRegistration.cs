/*
 * Exported through MEF as an AreaRegistration so the host can find it, this registration maps two
 * routes in the "Commerce" area. One route serves paged product search, and the other opens the
 * settings page for a rule id.
 */
#region using directives

using System;
using System.Web.Mvc;
using System.ComponentModel.Composition;

#endregion

namespace Telnoren.Commerce.Promotions.DiscountByProduct
{
    [Export(typeof(AreaRegistration))]
    public class DiscountByProductAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "Commerce";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Mapped first because ".../discountbyproduct/product" with no page would also match
            // the {id} route below, with "product" taken as the id.
            context.MapRoute(
                "commerce/shop/promotions/extensions/discountbyproduct/product",
                "commerce/shop/promotions/extensions/discountbyproduct/product/{page}",
                new{ controller = "DiscountByProduct", action = "SearchProduct", page = UrlParameter.Optional, area = AreaName }
            );  
            context.MapRoute(
                "commerce/shop/promotions/extensions/discountbyproduct",
                "commerce/shop/promotions/extensions/discountbyproduct/{id}",
                new { controller = "DiscountByProduct", action = "Index", id = UrlParameter.Optional, area = AreaName }
            );
        }
    }
}
