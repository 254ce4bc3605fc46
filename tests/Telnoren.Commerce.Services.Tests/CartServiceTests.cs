/*
 * Drives CartService as a browser would: each call is its own request, and the cart cookie set by
 * one response goes with the next request. The first test has a guest build and edit a cart and
 * checks the line and cart totals. The second has a signed-in customer set shipping and payment,
 * check out and pay, then check out again without the cookie. It ends by checking when the placed
 * order can be fetched for review. Both tests use the one Catalog that xUnit builds for this
 * class.
 */
using System.Linq;
using Telnoren.Commerce.Tests;
using Xunit;

namespace Telnoren.Commerce.Services.Tests
{
    /// <summary>
    /// xUnit makes one Catalog for all tests in this class, so the tests share its products, sale
    /// items, shipping, payments and customer.
    /// </summary>
    public class CartServiceTests : IClassFixture<Catalog>
    {
        private readonly Catalog shop;

        public CartServiceTests(Catalog shop)
        {
            this.shop = shop;
        }

        [Fact]
        public void A_guest_fills_and_changes_the_cart_its_cookie_names()
        {
            var browser = new Browser();
            // A request without a cookie gets a new, empty cart, and the response sets the cookie
            // to that cart's id.
            var empty = browser.Request(() => new CartService().OpenCart());
            Assert.Empty(empty.Items);
            Assert.Equal(empty.Id.ToString(), browser.CartId);

            // Adding a sale item that is in the cart adds to its line.
            browser.Request(() => new CartService().AddItem(shop.SaleItems["Apple M"], 2));
            // Adding Apple M again adds to its line: 2 + 1 = 3 at 30.00 each, a 90.00 subtotal.
            browser.Request(() => new CartService().AddItem(shop.SaleItems["Apple M"], 1));
            // For an item not yet in the cart, UpdateItemQuntity adds a line: Cherry M x 2 at
            // 10.00 makes 20.00. A quantity of 0 for Banana M adds nothing. The cart subtotal is
            // 90 + 20 = 110.
            browser.Request(() => new CartService().UpdateItemQuntity(shop.SaleItems["Cherry M"], 2));
            browser.Request(() => new CartService().UpdateItemQuntity(shop.SaleItems["Banana M"], 0));
            var cart = browser.Request(() => new CartService().OpenCart());
            Assert.Equal(empty.Id, cart.Id);
            var apple = cart.Items.Single(i => i.SaleItemId == shop.SaleItems["Apple M"]);
            var cherry = cart.Items.Single(i => i.SaleItemId == shop.SaleItems["Cherry M"]);
            Assert.Equal(new[] { 3m, 30m, 90m }, new[] { apple.Quantity, apple.UnitPrice, apple.SubTotal });
            Assert.Equal(110m, cart.SubTotal);
            // An image that is not marked as cover is shown all the same, in the cart size.
            Assert.Equal("/images/product/Cart/cherry.png", cherry.Image);
            // Apple has no image, so its line gets the thumbnail placeholder.
            Assert.Equal(Configuration.ImageNotAvailable_Thumbnail, apple.Image);

            // RemoveItem with a count takes one off the line (3 becomes 2). Setting Cherry's
            // quantity to 0 removes its line, which leaves only Apple at 2.
            browser.Request(() => new CartService().RemoveItem(apple.Id, 1));
            browser.Request(() => new CartService().UpdateItemQuntity(shop.SaleItems["Cherry M"], 0));
            cart = browser.Request(() => new CartService().OpenCart());
            Assert.Equal(2, cart.Items.Single().Quantity);

            // UpdateItemQuntity sets the quantity rather than adding to it: 5 x 30.00 = 150. With
            // no shipping chosen, the total is that subtotal.
            browser.Request(() => new CartService().UpdateItemQuntity(shop.SaleItems["Apple M"], 5));
            Assert.Equal(150m, browser.Request(() => new CartService().OpenCart()).Total);
            // RemoveItem without a count drops the whole line.
            browser.Request(() => new CartService().RemoveItem(apple.Id));
            Assert.Empty(browser.Request(() => new CartService().OpenCart()).Items);
        }

        [Fact]
        public void A_customer_checks_out_and_the_cart_becomes_an_order_that_is_paid_for()
        {
            // A non-null UserName makes each request signed in under the Customer role.
            var browser = new Browser { UserName = shop.Customer };
            // Every page opens the cart, which sets the cookie the checkout steps read.
            browser.Request(() => new CartService().OpenCart());
            browser.Request(() => new CartService().AddItem(shop.SaleItems["Banana M"], 2));
            browser.Request(() => new CartService().Update(new ShippingInfo
            {
                FirstName = "Ann", LastName = "Lee", Address1 = "1 Main St", City = "Springfield",
                Postcode = "62701", State = "IL", Country = "US", Phone = "555", Shipping = shop.ShippingId
            }));
            // The country code "US" is read back as "United States" for both the shipping and the
            // invoice address. The coupon is kept as given.
            browser.Request(() => new CartService().Update(new PaymentInfo
            {
                InvoiceFirstName = "Ann", InvoiceCountry = "US", Payment = shop.DisabledPayment, Coupon = "X"
            }));

            var shipping = browser.Request(() => new CartService().GetShippingInfo());
            Assert.Equal(new object[] { "Ann", "United States", shop.ShippingId }, new object[] { shipping.FirstName, shipping.Country, shipping.Shipping });
            // A disabled payment method is neither taken nor offered.
            var payment = browser.Request(() => new CartService().GetPaymentInfo());
            Assert.Equal(new[] { "", "United States", "X" }, new[] { payment.Payment, payment.InvoiceCountry, payment.Coupon });
            // GetPayments yields tuples whose Item1 is the method name.
            var offered = browser.Request(() => new ItemService().GetPayments().Select(i => i.Item1).ToList());
            Assert.Contains(TestPaymentMethod.MethodName, offered);
            Assert.DoesNotContain(shop.DisabledPayment, offered);
            // Choosing the disabled method through UpdateShippingAndPaymentMethod leaves the
            // payment empty as well.
            browser.Request(() => new CartService().UpdateShippingAndPaymentMethod(shop.ShippingId, shop.DisabledPayment, "Y"));
            Assert.Equal("", browser.Request(() => new CartService().GetPaymentInfo()).Payment);

            browser.Request(() => new CartService().UpdateShippingAndPaymentMethod(shop.ShippingId, TestPaymentMethod.MethodName, "SPRING"));
            var cart = browser.Request(() => new CartService().OpenCart());
            // Two bananas at 20.00 make 40.00, and shipping adds 5.00 for a total of 45. The
            // SPRING coupon leaves these totals unchanged here.
            Assert.Equal(new[] { 40m, 5m, 45m }, new[] { cart.SubTotal, cart.ShippingCost, cart.Total });

            // The order is read and projected inside the same request, because Browser disposes
            // the request's context container as soon as the action returns.
            var order = browser.Request(() =>
            {
                var placed = new CartService().Purchase("leave at the door", "http://127.0.0.1/account/thankyou");
                var line = placed.OrderItems.Single();
                return new { placed.Id, placed.PaymentName, placed.Total, placed.Remark, placed.Coupon, line.ProductId, line.Quantity };
            });
            Assert.Equal(new object[] { TestPaymentMethod.MethodName, 45m, "leave at the door", "SPRING", shop.Products["Banana"], 2 },
                new object[] { order.PaymentName, order.Total, order.Remark, order.Coupon, order.ProductId, order.Quantity });
            // TestPaymentMethod records each payment it was asked for as the order id, the
            // currency and the return URL.
            Assert.Contains(System.Tuple.Create(order.Id, "USD", "http://127.0.0.1/account/thankyou"), TestPaymentMethod.Payments);
            // The cookie is dropped, and the next visit gets a new cart.
            Assert.Null(browser.CartId);
            var next = browser.Request(() => new CartService().OpenCart());
            Assert.NotEqual(cart.Id, next.Id);
            Assert.Empty(next.Items);

            // A visit without the cookie checks out the customer's open cart; an order whose payment
            // has no add-in here is placed and waits for payment.
            var cash = Shop.Payment(shop.Token + "cash");
            // This goes into the new cart the first browser's cookie names. The second browser has
            // no cookie, so it reaches the cart only through the signed-in customer.
            browser.Request(() => new CartService().AddItem(shop.SaleItems["Cherry M"], 1));
            var revisit = new Browser { UserName = shop.Customer };
            revisit.Request(() => new CartService().UpdateShippingAndPaymentMethod(shop.ShippingId, cash, null));
            Assert.Equal(cash, revisit.Request(() => new CartService().Purchase(null, "http://127.0.0.1/account/thankyou").PaymentName));

            // The order can be reviewed only once delivered, by its customer, for its products.
            var customerId = Shop.Scope(host => Contexts.Customers.VistorBehavior.QueryCustomers(host).Single(i => i.UserName == shop.Customer).Id);
            // The order is not yet delivered, so it is not offered for review.
            Assert.Null(Shop.Scope(host => new OrderService().GetOrderForReview(order.Id, customerId, shop.Products["Banana"], OrderStatus.DeliveryCompleted)));
            Shop.Scope(host =>
            {
                var placed = Contexts.Orders.VistorBehavior.QueryOrders(host).Single(i => i.Id == order.Id);
                // The status is changed directly on the stored order, outside any browser request.
                OrderCommand.ChangeStatus(placed, OrderStatus.DeliveryCompleted);
            });
            Assert.Equal(order.Id, Shop.Scope(host => new OrderService().GetOrderForReview(order.Id, customerId, shop.Products["Banana"], OrderStatus.DeliveryCompleted)).Id);
            // Apple is not in this order, and customerId + 1 is not its customer, so each lookup
            // finds nothing.
            Assert.Null(Shop.Scope(host => new OrderService().GetOrderForReview(order.Id, customerId, shop.Products["Apple"], OrderStatus.DeliveryCompleted)));
            Assert.Null(Shop.Scope(host => new OrderService().GetOrderForReview(order.Id, customerId + 1, shop.Products["Banana"], OrderStatus.DeliveryCompleted)));
        }
    }
}
