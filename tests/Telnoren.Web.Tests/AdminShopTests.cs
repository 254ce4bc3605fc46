/*
 * Covers shop-wide admin pages. A payment add-in is synced and edited, and the settings form is
 * posted back with a changed delivery time and a new image size. A shipping method with two cost
 * rules is created, edited down to one rule and deleted. The settings test rebuilds the form from
 * the rendered page, so settings it does not change are sent as they were shown.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// Payments and shipping methods.
    /// </summary>
    [Collection(Site.Name)]
    public class AdminShopTests
    {
        private readonly Browser admin;

        public AdminShopTests()
        {
            admin = Browser.SignedIn();
        }

        [Fact]
        public void PaymentAddInIsSyncedAndEdited()
        {
            // Sync answers a redirect; afterwards the add-in must be in the payments list.
            Assert.Equal(302, (int)admin.Get("/commerce/shop/payments/Sync").Status);
            Assert.Contains("Paypal", admin.Get("/commerce/shop/payments").Html);
            // The next field makes the save redirect on to the add-in's settings page, which is
            // checked through the answer's Location.
            var saved = admin.Post("/commerce/shop/payments/Edit/Paypal", "MethodName", "Paypal", "HeadLine", "Pay by PayPal",
                "IsEnable", "true", "IsRedirect", "true", "PercentChange", "2", "AmountChange", "", "next", "next-action");
            Assert.Contains("/commerce/shop/payments/Settings/Paypal", saved.Location);
            Assert.Contains("value=\"Pay by PayPal\"", admin.Get("/commerce/shop/payments/Edit/Paypal").Html);
        }

        [Fact]
        public void SettingsAreSavedWithACustomImageSize()
        {
            // Every field of the form goes back as shown, with a changed delivery time and a new size.
            var page = admin.Get("/commerce/settings/index").Html;
            var fields = new System.Collections.Generic.List<string>();
            // Two input shapes are matched: name before type, possibly after an id, and type
            // before name. Groups 1 and 2 hold the name and value of the first shape, and groups 3
            // and 4 those of the second.
            foreach (Match field in Regex.Matches(page, "<input (?:id=\"[^\"]*\" )?name=\"([^\"]*)\" type=\"(?:text|hidden)\" value=\"([^\"]*)\"|<input type=\"(?:text|hidden)\" name=\"([^\"]*)\" value=\"([^\"]*)\""))
            {
                var name = field.Groups[1].Success ? field.Groups[1].Value : field.Groups[3].Value;
                // Inputs named with 999999 are left out, and DefaultDeliveryDays too, since it is
                // added below with its new value and would otherwise be sent twice.
                if (!name.Contains("999999") && name != "DefaultDeliveryDays")
                    fields.AddRange(new[] { name, field.Groups[1].Success ? field.Groups[2].Value : field.Groups[4].Value });
            }
            // The currency comes from the selected option, which the input regex does not match;
            // the new size goes under index 99 with id 0.
            fields.AddRange(new[] { "CurrencyISOCode", Regex.Match(page, "selected=\"selected\" value=\"([A-Z]+)\"").Groups[1].Value, "DefaultDeliveryDays", "4",
                "ImageSettings.CustomSizes.index", "99", "ImageSettings.CustomSizes[99].Id", "0", "ImageSettings.CustomSizes[99].Name", "Zoom",
                "ImageSettings.CustomSizes[99].Width", "900", "ImageSettings.CustomSizes[99].Height", "900" });

            Assert.Equal("true", admin.Post("/commerce/settings/index", fields.ToArray()).Html);
            page = admin.Get("/commerce/settings/index").Html;
            Assert.Contains("value=\"Zoom\"", page);
            Assert.Matches("name=\"DefaultDeliveryDays\" type=\"text\" value=\"4\"", page);
        }

        [Fact]
        public void ShippingIsCreatedEditedAndDeleted()
        {
            var name = Catalog.Unique("ship");
            // ShippingCostRules.index is posted once per rule, so both rule 0 (0 to 10 costs 5)
            // and rule 1 (10 to 50 costs 9) are sent.
            var created = admin.Post("/commerce/shop/shippings/Create", "Name", name, "ShippingCostRules.index", "0", "ShippingCostRules.index", "1",
                "ShippingCostRules[0].From", "0", "ShippingCostRules[0].To", "10", "ShippingCostRules[0].Cost", "5",
                "ShippingCostRules[1].From", "10", "ShippingCostRules[1].To", "50", "ShippingCostRules[1].Cost", "9").Html;
            var id = Regex.Match(created, "\"Id\":(\\d+)").Groups[1].Value;
            // The first rule's id is read from the start of the Rules array in the JSON answer.
            var rule = Regex.Match(created, "Rules\":\\[\\{\"Id\":(\\d+)").Groups[1].Value;
            Assert.Contains("\"Name\":\"" + name + "\"", admin.Get("/commerce/shop/shippings").Html);

            // Only rule 0 is posted, with the first rule's id and a range of 0 to 20.
            var edited = admin.Post("/commerce/shop/shippings/Edit", "Id", id, "Name", name, "ShippingCostRules.index", "0",
                "ShippingCostRules[0].Id", rule, "ShippingCostRules[0].From", "0", "ShippingCostRules[0].To", "20", "ShippingCostRules[0].Cost", "6").Html;
            // The closing bracket in the expected text means the answer's Rules must hold just
            // this one rule, so the second rule is gone after the edit.
            Assert.Contains("\"Rules\":[{\"Id\":" + rule + ",\"From\":0,\"To\":20,\"Cost\":6}]", edited);
            Assert.Equal("true", admin.Post("/commerce/shop/shippings/Delete", "Id", id).Html);
            Assert.DoesNotContain(name, admin.Get("/commerce/shop/shippings").Html);
        }
    }
}
