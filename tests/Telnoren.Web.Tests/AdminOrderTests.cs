/*
 * Walks an order through the admin. A customer and a shipping method are set up, the total is
 * calculated, and the order is created and found by date and mail address. Its status and remark
 * are then changed, and its detail and customer pages checked. The second test checks that an
 * unknown order id is refused by both the status action and the detail page.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    [Collection(Site.Name)]
    public class AdminOrderTests
    {
        private readonly Browser admin;

        public AdminOrderTests()
        {
            admin = Browser.SignedIn();
        }

        [Fact]
        public void OrderIsCreatedFoundChangedAndRemarked()
        {
            var userName = Catalog.Unique("cust");
            var customer = AdminCustomerTests.CreateCustomer(admin, userName, "First.Pass1");
            // The shipping method has one cost rule of 5 for amounts from 0 to 1000; its id comes
            // from the JSON answer.
            var shipping = Regex.Match(admin.Post("/commerce/shop/shippings/Create", "Name", Catalog.Unique("ship"), "ShippingCostRules.index", "0",
                "ShippingCostRules[0].From", "0", "ShippingCostRules[0].To", "1000", "ShippingCostRules[0].Cost", "5").Html, "\"Id\":(\\d+)").Groups[1].Value;
            // The same field array feeds both Calculate and Create; the line names its own product
            // and price with product and sale item ids 0.
            var order = new[] { "Customer.Id", customer, "FirstName", userName, "Country", "US", "ShippingId", shipping, "OrderStatus", "1",
                "OrderItems.index", "0", "OrderItems[0].ProductId", "0", "OrderItems[0].SaleItemId", "0", "OrderItems[0].ProductName", "Cup",
                "OrderItems[0].UnitPrice", "12", "OrderItems[0].Quantity", "2" };
            // Worked total: 2 at 12 make 24, which falls in the 0 to 1000 rule, so shipping adds 5
            // for 29.00; the separator may be a point or a comma, and any text may come before it.
            Assert.Matches("\"GrandTotal\":\"[^\"]*29[.,]00\"", admin.Post("/commerce/orders/Calculate", order).Html);
            Assert.Equal("true", admin.Post("/commerce/orders/Create", order).Html);

            // Found by today's date as the end date, though placed later than midnight.
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            var found = admin.Get("/commerce/orders/Search?startDate=" + today + "&endDate=" + today + "&emailAddress=" + userName + "@example.com").Html;
            var id = Regex.Match(found, "Detail/(\\d+)\">").Groups[1].Value;
            Assert.NotEqual("", id);
            Assert.Equal("true", admin.Post("/commerce/orders/ChangeStatus", "Id", id, "status", "3").Html);
            Assert.Equal("true", admin.Post("/commerce/orders/UpdateRemark", "Id", id, "remark", "call first").Html);
            var detail = admin.Get("/commerce/orders/Detail/" + id).Html;
            // Status 3 set by ChangeStatus must be the selected option on the detail page.
            Assert.Contains("selected=\"selected\" value=\"3\"", detail);
            Assert.Contains("call first", detail);
            Assert.Contains("Cup", detail);
            // The back link of the customer page leads to this order.
            var customerPage = Regex.Match(detail, "href=\"([^\"]*)\">Customer").Groups[1].Value.Replace("&amp;", "&");
            // The customer link came HTML-encoded, hence the &amp; replacement; the customer
            // page's back link must lead to this order's detail page.
            Assert.Contains("/commerce/orders/Detail/" + id + "\">Back", admin.Get(customerPage).Html);

            // The customer search from the order form answers JSON that includes the customer's
            // country code.
            var customers = admin.Get("/commerce/orders/SearchCustomers?keyword=" + userName).Html;
            Assert.Contains("\"CountryCode\":\"US\"", customers);
        }

        [Fact]
        public void UnknownOrderIsRefused()
        {
            // 999999 serves as an id no order has.
            Assert.Contains("The order id cannot be found.", admin.Post("/commerce/orders/ChangeStatus", "Id", "999999", "status", "3").Html);
            Assert.Equal(404, (int)admin.Get("/commerce/orders/Detail/999999").Status);
        }
    }
}
