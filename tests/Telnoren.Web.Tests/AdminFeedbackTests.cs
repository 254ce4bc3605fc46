/*
 * Follows customer feedback from the storefront to the admin service pages. A review needs a
 * product, a customer and an order of that product by that customer. The review test therefore
 * builds all three with the shared helpers before the customer posts a review. The admin then
 * publishes it, follows its links and deletes it. A question is posted by a browser built with
 * false, then answered and deleted by the admin. Both tests find their item again by text from
 * Catalog.Unique.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// Reviews and questions that customers leave in the storefront.
    /// </summary>
    [Collection(Site.Name)]
    public class AdminFeedbackTests
    {
        private readonly Browser admin;

        public AdminFeedbackTests()
        {
            admin = Browser.SignedIn();
        }

        [Fact]
        public void ReviewIsPublishedLinkedAndDeleted()
        {
            string saleItemId;
            var product = AdminCatalogTests.CreateProduct(admin, out saleItemId);
            // The product id is the last path segment of its edit url.
            var productId = product.Substring(product.LastIndexOf('/') + 1);
            var userName = Catalog.Unique("cust");
            var customer = AdminCustomerTests.CreateCustomer(admin, userName, "First.Pass1");
            // The order has one line for the product's sale item at 7.5, quantity 1, and status 3.
            admin.Post("/commerce/orders/Create", "Customer.Id", customer, "OrderStatus", "3", "OrderItems.index", "0", "OrderItems[0].ProductId", productId,
                "OrderItems[0].SaleItemId", saleItemId, "OrderItems[0].UnitPrice", "7.5", "OrderItems[0].Quantity", "1");
            // The order's id is not taken from the create answer; it is found by searching orders
            // by the customer's mail address and reading the first Detail link.
            var order = Regex.Match(admin.Get("/commerce/orders/Search?emailAddress=" + userName + "@example.com").Html, "Detail/(\\d+)\">").Groups[1].Value;
            var remark = Catalog.Unique("nice");
            // The review is posted as the customer, tied to the product and to the order found
            // above.
            Browser.SignedIn(userName, "First.Pass1").Post("/Product/Review", "Product.Id", productId, "Order.Id", order, "Rate", "4", "Remark", remark);

            var reviews = admin.Get("/commerce/services/reviews").Html;
            // The reviews page carries its items as JSON. The regex takes the id of the
            // unpublished review whose text holds the remark, and [^}]* keeps the match inside one
            // review object.
            var review = Regex.Match(reviews, "\"Id\":(\\d+),\"IsPublished\":false,[^}]*" + remark).Groups[1].Value;
            Assert.Equal("true", admin.Post("/commerce/services/reviews/Publish", "id", review).Html);
            reviews = admin.Get("/commerce/services/reviews").Html;
            Assert.Contains("\"Id\":" + review + ",\"IsPublished\":true", reviews);
            // The product and customer links open their admin pages; the customer page leads back.
            Assert.Equal(200, (int)admin.Get(product).Status);
            // CustomerUrl is JSON-escaped in the page, so it is unescaped before it is requested.
            var customerUrl = Regex.Match(reviews, "\"CustomerUrl\":\"(/commerce/customers/Edit/" + customer + "[^\"]*)\"").Groups[1].Value;
            Assert.Contains("/commerce/services/reviews\">Back", admin.Get(Regex.Unescape(customerUrl)).Html);

            Assert.Equal("true", admin.Post("/commerce/services/reviews/Delete", "Id", review).Html);
            Assert.DoesNotContain(remark, admin.Get("/commerce/services/reviews").Html);
            // Publishing the deleted review must no longer answer true.
            Assert.NotEqual("true", admin.Post("/commerce/services/reviews/Publish", "id", review).Html);
        }

        [Fact]
        public void QuestionIsAnsweredAndDeleted()
        {
            string saleItemId;
            var product = AdminCatalogTests.CreateProduct(admin, out saleItemId);
            var question = Catalog.Unique("size");
            new Browser(false).Post("/Product/Question", "Product.Id", product.Substring(product.LastIndexOf('/') + 1),
                "QuestionBy", "Bob", "QuestionEmail", "bob@example.com", "Question", question);
            // The answer form's action follows right after the question's pre block; the same url
            // serves for answering, and with Answer swapped for Delete, for deleting.
            var answer = Regex.Match(admin.Get("/commerce/services/questions").Html, question + "</pre>\\s*<form action=\"([^\"]*)\"").Groups[1].Value;

            Assert.Equal("true", admin.Post(answer, "answer", "It is 10 cm").Html);
            Assert.Contains("It is 10 cm</textarea>", admin.Get("/commerce/services/questions").Html);
            // An id no question has (999999) gets the not-found message instead of true.
            Assert.Contains("The question cannot be found.", admin.Post("/commerce/services/questions/Answer/999999", "answer", "x").Html);
            Assert.Equal("true", admin.Post(answer.Replace("Answer", "Delete"), "x", "").Html);
            Assert.DoesNotContain(question, admin.Get("/commerce/services/questions").Html);
        }
    }
}
