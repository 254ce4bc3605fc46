/*
 * Exports, through MEF, a registration for the Commerce area that maps one route, which sends
 * cashback settings URLs to the Cashback controller's Index action with an optional id segment.
 */
using System;
using System.ComponentModel.Composition;
using System.Web.Mvc;

namespace Telnoren.Commerce.Promotions.Cashback
{
    [Export(typeof(AreaRegistration))]
    public class CashbackAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "Commerce"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // The id segment carries the promotion rule id.
            context.MapRoute(
                "commerce/shop/promotions/extensions/cashback",
                "commerce/shop/promotions/extensions/cashback/{id}",
                new { controller = "Cashback", action = "Index", id = UrlParameter.Optional, area = this.AreaName }
            );
        }
    }
}
