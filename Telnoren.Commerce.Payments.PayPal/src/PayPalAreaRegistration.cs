/*
 * Registers the PayPal settings page, the PayPalService return, cancel and IPN callback routes,
 * and a log-check route under the Commerce area, and is exported through MEF as an
 * AreaRegistration.
 */
using System.ComponentModel.Composition;
using System.Web.Mvc;

namespace Telnoren.Commerce.Payments.PayPal {
  [Export(typeof(AreaRegistration))]
  public class PayPalAreaRegistration : AreaRegistration {
    public override string AreaName {
      get {
        return "Commerce";
      }
    }

    public override void RegisterArea(AreaRegistrationContext context) {
      context.MapRouteEx("PayPal",
        "commerce/shop/payments/paypal",
        new { controller = "PayPal", action = "Settings" },
         "/commerce/shop/payments/paypal");

      // The token segment is optional, so both .../return and .../return/{token} reach the Return
      // action.
      context.MapRoute("PayPal_Return", "commerce/shop/payments/paypal/return/{token}",
          new { controller = "PayPalService", action = "Return", token = UrlParameter.Optional });

      context.MapRoute("PayPal_Cancel", "commerce/shop/payments/paypal/cancel",
          new { controller = "PayPalService", action = "Cancel" });

      // As with Return, the IPN action accepts the URL with or without a token.
      context.MapRoute("PayPal_IPN", "commerce/shop/payments/paypal/ipn/{token}",
          new { controller = "PayPalService", action = "IPN", token = UrlParameter.Optional });

      context.MapRoute("PayPal_CheckLogs", "commerce/shop/payments/paypal/checklogs/{id}",
          new { controller = "PayPal", action = "CheckLogs", id = UrlParameter.Optional });
    }
  }
}
