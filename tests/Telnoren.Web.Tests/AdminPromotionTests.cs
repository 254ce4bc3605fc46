using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// Promotion rules and taxes.
    /// </summary>
    [Collection("AdminSite")]
    public class AdminPromotionTests
    {
        private readonly AdminClient admin;

        public AdminPromotionTests(AdminSite site)
        {
            admin = site.LogOn();
        }

        [Fact]
        public void RuleIsCreatedWithItsAddInAndDeleted()
        {
            Assert.Contains("Cashback", admin.Get("/commerce/shop/promotions/extensions").Body);
            var name = AdminSite.Unique("rule");
            var settings = admin.Post("/commerce/shop/promotions/Create", "Id", "0", "Name", name, "PromotionName", "Cashback", "Priority", "1",
                "IsEnable", "true", "next", "settings").Location;
            var id = Regex.Match(admin.Get("/commerce/shop/promotions").Body, "Edit/(\\d+)\">" + name).Groups[1].Value;
            Assert.EndsWith("/commerce/shop/promotions/extensions/cashback/" + id, settings);

            var other = AdminSite.Unique("rule");
            admin.Post("/commerce/shop/promotions/Create", "Id", "0", "Name", other, "PromotionName", "DiscountByProduct", "Priority", "2", "killRuleIds", id);
            var otherId = Regex.Match(admin.Get("/commerce/shop/promotions").Body, "Edit/(\\d+)\">" + other).Groups[1].Value;
            Assert.Contains("value=\"" + id + "\" checked", admin.Get("/commerce/shop/promotions/Edit/" + otherId).Body);
            Assert.Contains("not valid for Priority", admin.Post("/commerce/shop/promotions/Edit/" + otherId, "Id", otherId, "Name", other, "Priority", "first").Body);

            Assert.Equal("true", admin.Post("/commerce/shop/promotions/Delete", "Id", id).Body);
            Assert.DoesNotContain(name, admin.Get("/commerce/shop/promotions").Body);
        }

        [Fact]
        public void TaxIsCreatedWithARateEditedAndDeleted()
        {
            var name = AdminSite.Unique("tax");
            Assert.Equal(302, admin.Post("/commerce/shop/taxes/Create", "Id", "0", "Name", name, "Percent", "8", "SubTaxes.index", "0",
                "SubTaxes[0].Id", "0", "SubTaxes[0].Country.CountryCode", "US", "SubTaxes[0].State", "CA", "SubTaxes[0].Percent", "9.5").Status);
            var id = Regex.Match(admin.Get("/commerce/shop/taxes").Body, "Edit/(\\d+)\">" + name).Groups[1].Value;
            var rate = Regex.Match(admin.Get("/commerce/shop/taxes/Edit/" + id).Body, "SubTaxes\\[(\\d+)\\]\\.Id\" value=\"\\1\"").Groups[1].Value;
            Assert.NotEqual("", rate);

            admin.Post("/commerce/shop/taxes/Edit", "Id", id, "Name", name, "Percent", "8", "SubTaxes.index", rate,
                "SubTaxes[" + rate + "].Id", rate, "SubTaxes[" + rate + "].Country.CountryCode", "US", "SubTaxes[" + rate + "].State", "NY", "SubTaxes[" + rate + "].Percent", "4");
            Assert.Contains("United States NY: 4.0000 %", admin.Get("/commerce/shop/taxes").Body);
            Assert.Contains("not valid for Percent", admin.Post("/commerce/shop/taxes/Edit", "Id", id, "Name", name, "Percent", "high").Body);
            admin.Post("/commerce/shop/taxes/Delete", "Id", id);
            Assert.DoesNotContain(name, admin.Get("/commerce/shop/taxes").Body);
        }
    }
}
