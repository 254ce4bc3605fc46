/*
 * Creates promotion rules through the admin's two-step rule screens and checks, from an anonymous
 * browser, how they change a cart holding the Catalog's product. Rule makes one rule and returns
 * its id. Each test deletes its rules in finally, even when an assertion fails, so the rules do
 * not stay in the shop after the test.
 */
using System.Collections.Generic;
using Xunit;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// The promotion add-ins set up from the admin's rule screens and seen in a cart.
    /// </summary>
    [Collection(Site.Name)]
    public class PromotionTests
    {
        /// <summary>
        /// Makes a rule of the add-in on the rule screen, which leads to the add-in's settings
        /// page; fills that in and saves it. Gives the rule's id.
        /// </summary>
        private static string Rule(Browser admin, string promotion, int priority, params string[] settings)
        {
            // Choosing next=settings sends the admin, who follows redirects, to the add-in's
            // settings page for the new rule.
            admin.Get("/commerce/shop/promotions/Create").Submit("/commerce/shop/promotions/Create",
                "Name", Catalog.Unique("rule"), "PromotionName", promotion, "Priority", priority.ToString(), "next", "settings");
            var page = admin.Url.AbsolutePath;
            Assert.Contains("/commerce/shop/promotions/extensions/" + promotion.ToLowerInvariant() + "/", page);
            // The settings form is found by its own path as its action, and a saved form answers
            // with the promotions Index path.
            Assert.Contains("/commerce/shop/promotions/Index", admin.Submit(page, settings).Html);
            // The id is the path's last segment, e.g. .../discountbyproduct/17 gives 17.
            return page.Substring(page.LastIndexOf('/') + 1);
        }

        [Fact]
        public void A_cashback_a_category_discount_and_a_product_discount_saved_on_their_pages_change_the_cart_totals()
        {
            var shop = new Catalog();
            var admin = Browser.SignedIn(followRedirects: true);
            var rules = new List<string>();
            try
            {
                rules.Add(Rule(admin, "Cashback", 1, "FromTotal", "35", "ToTotal", "45", "ReturnAmount", "3"));
                // ReduceType 2 takes ReduceValue as a fraction (0.2, so 20%) and ReduceType 1
                // takes it as an amount (2.00), as the totals below show.
                rules.Add(Rule(admin, "DiscountByCategory", 2, "ReduceType", "2", "ReduceValue", "0.2", "CategoryId", shop.LeafCategoryId.ToString()));
                rules.Add(Rule(admin, "DiscountByProduct", 3, "ReduceType", "1", "ReduceValue", "2", "ProductId", shop.ProductId.ToString()));
                Assert.Contains("each cart line of the product " + shop.ProductName,
                    admin.Get("/commerce/shop/promotions/extensions/discountbyproduct/" + rules[2]).Text);

                // 40.00: 3.00 back (between 35 and 45), 20% of the line for its category, 2.00 off
                // the line for the product.
                var cart = new Browser().Get("/Product/View/" + shop.ProductId).Submit("/Cart/Add", "amount", "4");
                // The line is 4 × 10.00 = 40.00 with a discount of 8.00 + 2.00 = 10.00, leaving
                // 30.00. The cart's discount adds the 3.00 cashback for 13.00, so the total is
                // 27.00.
                Assert.Contains("remove $40.00 $10.00 $0.00 $30.00", cart.Text);
                Assert.Contains("Subtotal $40.00 Discount $13.00 Tax $0.00 Shipping $0.00 Payment $0.00 Total $27.00", cart.Text);
                // 50.00 is above the cashback's range.
                cart.Submit("/Cart", "Id_" + shop.SaleItemId + "_Quantity", "5");
                // 5 × 10.00 = 50.00, with a 10.00 + 2.00 line discount and no cashback, so the
                // total is 38.00.
                Assert.Contains("Subtotal $50.00 Discount $12.00 Tax $0.00 Shipping $0.00 Payment $0.00 Total $38.00", cart.Text);
            }
            finally
            {
                foreach (var id in rules)
                {
                    admin.Post("/commerce/shop/promotions/Delete", "Id", id);
                }
            }
        }

        [Fact]
        public void A_product_discount_whose_product_was_deleted_shows_no_product()
        {
            var shop = new Catalog();
            var admin = Browser.SignedIn(followRedirects: true);
            var rule = Rule(admin, "DiscountByProduct", 3, "ReduceType", "1", "ReduceValue", "2", "ProductId", shop.ProductId.ToString());
            try
            {
                Assert.Equal("true", admin.Post("/commerce/products/Delete", "Id", shop.ProductId.ToString()).Html);
                // Once the product is gone, the discount's page shows Not Selected instead of the
                // product's name.
                Assert.Contains("each cart line of the product Not Selected", admin.Get("/commerce/shop/promotions/extensions/discountbyproduct/" + rule).Text);
            }
            finally
            {
                admin.Post("/commerce/shop/promotions/Delete", "Id", rule);
            }
        }
    }
}
