/*
 * Checks the storefront from a customer's browser against a fresh Catalog per test, so each
 * assertion can look for that catalogue's unique token. The tests cover browsing by brand,
 * category and search, posting a product question and editing the cart. They also follow checkout
 * through to the order, a refused payment and a single review once the order is delivered.
 */
using System.Net;
using Telnoren.Commerce;
using Xunit;

namespace Telnoren.Web.Tests
{
    [Collection(Site.Name)]
    public class StorefrontTests
    {
        [Fact]
        public void Brand_category_search_and_product_pages_show_the_product_in_the_shop_currency()
        {
            var shop = new Catalog();
            var browser = new Browser().Get("/");
            // The search box lists each category under its parent, one mark deeper per level.
            Assert.Contains("·" + shop.Token + " root ··" + shop.Token + " child ···" + shop.Token + " leaf", browser.Text);

            // The brand is reached by following its link text on the home page.
            browser.Follow(shop.Token + " brand");
            Assert.Contains(shop.ProductName + " $10.00", browser.Text);
            browser.Get("/Category/Index/" + shop.LeafCategoryId);
            // The category page shows the path from the root as a breadcrumb.
            Assert.Contains(shop.Token + " root > " + shop.Token + " child > " + shop.Token + " leaf", browser.Text);
            Assert.Contains(shop.ProductName + " $10.00", browser.Text);
            browser.Submit("/Search", "category", shop.LeafCategoryId.ToString(), "query", shop.Token);
            Assert.Contains(shop.ProductName + " $10.00", browser.Text);

            browser.Follow(shop.ProductName);
            // With one sale item, the price range has the same low and high end.
            Assert.Contains("Brand: " + shop.Token + " brand Price $10.00 - $10.00 In stock 5 - 5", browser.Text);
            // No product has id int.MaxValue. Browser takes the error answer as a page, so Status
            // reads 404 instead of an exception being thrown.
            browser.Get("/Product/View/" + int.MaxValue);
            Assert.Equal(HttpStatusCode.NotFound, browser.Status);
        }

        [Fact]
        public void A_question_posted_from_the_product_page_is_listed_with_the_product()
        {
            var shop = new Catalog();
            // The form is found by its id, and the answer is JSON true, not a page.
            var browser = new Browser().Get("/Product/View/" + shop.ProductId)
                .Submit("question", "QuestionBy", "Ann", "QuestionEmail", "ann@example.com", "Question", "Does it hold a litre?");
            Assert.Equal("true", browser.Html);

            browser.Get("/Product/Question?productId=" + shop.ProductId);
            Assert.Contains("\"Question\":\"Does it hold a litre?\",", browser.Html);
            browser.Get("/Product/View/" + shop.ProductId);
            Assert.Contains("Questions (1) Ann : Does it hold a litre?", browser.Text);
        }

        [Fact]
        public void The_cart_takes_products_quantity_changes_and_removals()
        {
            var shop = new Catalog();
            var browser = new Browser().Get("/Product/View/" + shop.ProductId).Submit("/Cart/Add", "amount", "2");
            // The count is of cart lines, not units, so two teapots give 1, and the total is 2 ×
            // 10.00 = 20.00.
            Assert.Contains("Cart (1)", browser.Text);
            Assert.Contains("Total $20.00", browser.Text);

            // The quantity fields are named after the sale item, as the cart service matches them.
            browser.Submit("/Cart", "Id_" + shop.SaleItemId + "_Quantity", "3");
            Assert.Contains("Total $30.00", browser.Text);
            // The "-" link lowers the quantity by one, from 3 to 2, so the total is 20.00 again.
            browser.Follow("-");
            Assert.Contains("Total $20.00", browser.Text);
            browser.Follow("remove");
            Assert.Contains("Cart (0)", browser.Text);
            Assert.Contains("Your cart is empty.", browser.Text);
        }

        [Fact]
        public void Checkout_makes_an_order_the_account_shows_and_a_delivered_order_takes_one_review()
        {
            var shop = new Catalog();
            var browser = Browser.Checkout(shop, shop.PaymentName);
            Assert.Contains("Ann Lee 1 Main St", browser.Text);
            // 10.00 item + 5.00 shipping + 2.00 payment surcharge = 17.00.
            Assert.Contains("Shipping $5.00 Payment $2.00 Total $17.00", browser.Text);

            // Paying places the order and empties the cart, and LastOrderId leaves the order list
            // in browser.Text.
            var orderId = browser.Submit("/Cart/Pay", "remark", "Ring twice").LastOrderId();
            Assert.Contains(orderId + " ", browser.Text);
            Assert.Contains("PaymentPending $17.00", browser.Text);
            Assert.Contains("Cart (0)", browser.Text);
            browser.Follow(orderId);
            Assert.Contains(shop.ProductName, browser.Text);
            Assert.Contains("Remark: Ring twice", browser.Text);

            // No payment add-in carries the order's payment method: paying says so.
            browser.Submit("/Account/Pay");
            Assert.Contains("The payment method of this order is not available.", browser.Text);
            // The message is escaped so that % and + arrive as typed and are shown unchanged.
            browser.Get("/Account/Error?Message=" + System.Uri.EscapeDataString("50% off + more"));
            Assert.Contains("50% off + more", browser.Text);

            var productPage = "/product/view/" + shop.ProductId + "/" + orderId;
            // The product page with the order id offers no review form before delivery.
            Assert.Null(browser.Get(productPage).Page.GetElementbyId("review"));
            // The status is changed in this process through the shop's code, as staff would change
            // it.
            Catalog.ChangeOrderStatus(int.Parse(orderId), OrderStatus.DeliveryCompleted);
            browser.Get("/Account/Order?orderid=" + orderId).Follow("review")
                .Submit("review", "Rate", "4", "Remark", "Pours well.");
            Assert.Equal("true", browser.Html);
            // After one review the form is gone, so an order takes only one review.
            Assert.Null(browser.Get(productPage).Page.GetElementbyId("review"));
        }
    }
}
