/*
 * Checks promotion rules and taxes in the shop admin. A rule is created with an add-in and sent on
 * to that add-in's settings page. A second rule then names the first among its killRuleIds, and
 * the first is deleted. A tax is created with one country rate, edited, refused with a bad percent
 * and deleted. Each item is found by its name through IdOf.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// Promotion rules and taxes.
    /// </summary>
    [Collection(Site.Name)]
    public class AdminPromotionTests
    {
        private readonly Browser admin;

        public AdminPromotionTests()
        {
            admin = Browser.SignedIn();
        }

        [Fact]
        public void RuleIsCreatedWithItsAddInAndDeleted()
        {
            // The Cashback add-in must be listed before a rule can name it in PromotionName.
            Assert.Contains("Cashback", admin.Get("/commerce/shop/promotions/extensions").Html);
            var name = Catalog.Unique("rule");
            // With next set to settings, Create redirects to the add-in's settings page, whose
            // address ends in the lowercase add-in name and the new rule's id.
            var settings = admin.Post("/commerce/shop/promotions/Create", "Id", "0", "Name", name, "PromotionName", "Cashback", "Priority", "1",
                "IsEnable", "true", "next", "settings").Location;
            var id = admin.IdOf("/commerce/shop/promotions", name);
            Assert.EndsWith("/commerce/shop/promotions/extensions/cashback/" + id, settings);

            var other = Catalog.Unique("rule");
            // The second rule names the first in killRuleIds; the second rule's edit page must
            // then show the first rule's checkbox checked.
            admin.Post("/commerce/shop/promotions/Create", "Id", "0", "Name", other, "PromotionName", "DiscountByProduct", "Priority", "2", "killRuleIds", id);
            var otherId = admin.IdOf("/commerce/shop/promotions", other);
            Assert.Contains("value=\"" + id + "\" checked", admin.Get("/commerce/shop/promotions/Edit/" + otherId).Html);

            Assert.Equal("true", admin.Post("/commerce/shop/promotions/Delete", "Id", id).Html);
            Assert.DoesNotContain(name, admin.Get("/commerce/shop/promotions").Html);
        }

        [Fact]
        public void TaxIsCreatedWithARateEditedAndDeleted()
        {
            // The rate for the whole country (no state) is edited into one for New York.
            var name = Catalog.Unique("tax");
            Assert.Equal(302, (int)admin.Post("/commerce/shop/taxes/Create", "Id", "0", "Name", name, "Percent", "8", "SubTaxes.index", "0",
                "SubTaxes[0].Id", "0", "SubTaxes[0].Country.CountryCode", "US", "SubTaxes[0].State", "", "SubTaxes[0].Percent", "9.5").Status);
            var id = admin.IdOf("/commerce/shop/taxes", name);
            // The regex finds a SubTaxes[n].Id input whose value equals n through the
            // back-reference \1, so the test relies on the saved rate being rendered at the index
            // of its own id.
            var rate = Regex.Match(admin.Get("/commerce/shop/taxes/Edit/" + id).Html, "SubTaxes\\[(\\d+)\\]\\.Id\" value=\"\\1\"").Groups[1].Value;
            Assert.NotEqual("", rate);

            // The rate is sent back under that same index and id, now with state NY and 4 percent.
            admin.Post("/commerce/shop/taxes/Edit", "Id", id, "Name", name, "Percent", "8", "SubTaxes.index", rate,
                "SubTaxes[" + rate + "].Id", rate, "SubTaxes[" + rate + "].Country.CountryCode", "US", "SubTaxes[" + rate + "].State", "NY", "SubTaxes[" + rate + "].Percent", "4");
            // The list shows rates with four decimals, so the posted 4 reads as 4.0000 %.
            Assert.Contains("United States NY: 4.0000 %", admin.Get("/commerce/shop/taxes").Html);
            // A non-numeric Percent must bring back the form with the binder's not-valid message
            // for that field.
            Assert.Contains("not valid for Percent", admin.Post("/commerce/shop/taxes/Edit", "Id", id, "Name", name, "Percent", "high").Html);
            admin.Post("/commerce/shop/taxes/Delete", "Id", id);
            Assert.DoesNotContain(name, admin.Get("/commerce/shop/taxes").Html);
        }
    }
}
