/*
 * Drives the PayPal add-in through Browser against the PayPal server at Site.PayPalUrl, each test
 * with its own Catalog so that its orders and names are kept apart from other data. SetUpPayPal
 * saves the settings as the admin would. A new customer then checks out with PayPal and places the
 * order through Cart/Pay. One test pays after a failed first try and checks that the order turns
 * InProgress. The other posts an IPN that the PayPal server never sent and checks that the order
 * stays pending until the buyer cancels.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// The PayPal plug-in against the PayPal stand-in that scripts/web.sh starts: Pay, the
    /// buyer's approval page, the IPN and its validation.
    /// </summary>
    [Collection(Site.Name)]
    public class PayPalTests
    {
        /// <summary>
        /// What the admin does: installs and enables PayPal (no surcharge) and saves its settings
        /// page with the stand-in's test account, live off.
        /// </summary>
        private static void SetUpPayPal(string password)
        {
            var admin = Browser.SignedIn(followRedirects: true).Get("/commerce/shop/payments/Sync");
            // Empty surcharge fields leave PayPal without a charge, so an order costs the 10.00
            // item plus 5.00 shipping, 15.00 in all.
            admin.Post("/commerce/shop/payments/Edit/Paypal", "MethodName", "Paypal", "HeadLine", "PayPal", "IsEnable", "true", "IsRedirect", "true",
                "PercentChange", "", "AmountChange", "");
            // Submit starts from the fields the settings page shows and replaces only the
            // credentials.
            admin.Get("/commerce/shop/payments/Settings/Paypal").Submit("/commerce/shop/payments/paypal", "APIUsername", "merchant_api1.example.com",
                "APIPassword", password, "APISignature", "StandInSignature", "MerchantAccount", "merchant@example.com");
            // Saving answers JSON naming the payments list instead of returning a page.
            Assert.Equal("{\"Url\":\"/commerce/shop/payments\"}", admin.Html);
        }

        [Fact]
        public void An_order_is_paid_at_the_stand_in_once_the_settings_hold_the_right_credentials_and_its_IPN_marks_it_paid()
        {
            var shop = new Catalog();
            // With a wrong password the call to PayPal fails, yet the order is still placed,
            // unpaid.
            SetUpPayPal("wrong");
            var shopper = Browser.Checkout(shop, "Paypal").Submit("/Cart/Pay", "remark", "PayPal");
            Assert.Contains("Authentication failed. API credentials are incorrect.", shopper.Text);
            var orderId = shopper.LastOrderId();
            Assert.Contains("PaymentPending $15.00", shopper.Text);

            SetUpPayPal("StandInPassword");
            // Paying again from the order page reuses the same order, and the redirect lands on
            // the approval page.
            shopper.Get("/Account/Order?orderid=" + orderId).Submit("/Account/Pay");
            Assert.StartsWith(Site.PayPalUrl + "/cgi-bin/webscr?cmd=_ap-payment&paykey=AP-", shopper.Url.ToString());
            Assert.Contains("Pay 15.00 USD to merchant@example.com. Order " + orderId, shopper.Text);
            shopper.Submit("/cgi-bin/webscr", "action", "approve");
            // Back in the shop, still signed in, with the order paid.
            Assert.Equal(Site.BaseUrl + "/account/thankyou", shopper.Url.ToString());
            Assert.Contains("Thank you for your order", shopper.Text);
            Assert.Equal(orderId, shopper.LastOrderId());
            Assert.Contains("InProgress $15.00", shopper.Text);
            Assert.Contains("selected=\"selected\" value=\"2\">InProgress", Browser.SignedIn().Get("/commerce/orders/Detail/" + orderId).Html);
        }

        [Fact]
        public void An_IPN_the_stand_in_did_not_send_leaves_the_order_unpaid_and_the_buyer_may_cancel()
        {
            var shop = new Catalog();
            SetUpPayPal("StandInPassword");
            var shopper = Browser.Checkout(shop, "Paypal").Submit("/Cart/Pay", "remark", "PayPal");
            var approval = shopper.Url.ToString();
            var payKey = Regex.Match(approval, "paykey=([^&]+)").Groups[1].Value;
            // The admin check log shows each pay key with its token in the next cell.
            var token = Regex.Match(Browser.SignedIn().Get("/commerce/shop/payments/paypal/checklogs").Html,
                payKey + @"</td>\s*<td>(\w+)</td>").Groups[1].Value;

            // A fresh browser with no cookies posts the IPN. It gets 200, but the order must not
            // change.
            var forged = new Browser().Post("/commerce/shop/payments/paypal/ipn/" + token, "pay_key", payKey, "status", "COMPLETED");
            Assert.Equal(HttpStatusCode.OK, forged.Status);
            // Called only to load the order list into shopper.Text.
            shopper.LastOrderId();
            Assert.Contains("PaymentPending $15.00", shopper.Text);

            shopper.Get(approval).Submit("/cgi-bin/webscr", "action", "cancel");
            Assert.Equal(Site.BaseUrl + "/commerce/shop/payments/paypal/cancel", shopper.Url.ToString());
            Assert.Contains("You have cancelled the payment at PayPal.", shopper.Text);
        }
    }
}
