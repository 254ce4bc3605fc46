/*
 * Follows one cart from creation to an order, then follows that order through a status change and
 * a remark. The first two scopes run inside Shop.SignedIn for the customer, around the calls that
 * open a cart and read the user's order. The ids captured there carry the link into the later
 * scopes, which reload the cart and the order by id instead of keeping instances. The order is
 * expected to copy the cart's name, payment and line details, with the totals traced in the
 * existing comment.
 */
using System;
using System.Linq;
using Telnoren.Commerce.Contexts.Carts;
using Telnoren.Commerce.Contexts.Orders;
using Telnoren.Connect;
using Xunit;

namespace Telnoren.Commerce.Tests
{
    public class OrderTests
    {
        [Fact]
        public void A_customer_orders_the_cart_and_the_order_keeps_its_lines_through_status_changes()
        {
            var productId = Shop.Product(Shop.ProductType());
            var shippingId = Shop.Shipping();
            var payment = Shop.Payment();
            var name = Shop.Customer();
            // Both ids are set inside the first lambda and read by later scopes; they stay 0 if
            // that scope fails before assigning them.
            int cartId = 0, orderId = 0;
            Shop.SignedIn(name, () =>
            {
                Shop.Scope(host =>
                {
                    var cart = Shop.New<ICart>();
                    cart.CreateDate = DateTime.Now;
                    cart.Customer = Shop.FindCustomer(host, name);
                    cart.FirstName = "Ann";
                    cart.Country = "United States";
                    cart.Shipping = Contexts.Shippings.VistorBehavior.QueryShippings(host).Single(i => i.Id == shippingId);
                    cart.Payment = Contexts.Payments.VistorBehavior.QueryPayments(host).Single(i => i.MethodName == payment);
                    // Size "M" and quantity 3 reappear below as the line's variation "Size=M", a
                    // quantity of 3 and a unit price of 10.
                    Shop.AddLine(host, cart, productId, "M", 3);
                    // The cart is posted before ordering, so cartId holds its stored id.
                    host.Post(cart);
                    cartId = cart.Id;
                    orderId = host.Order(cart).Id;
                });

                Shop.Scope(host =>
                {
                    var cart = Shop.FindCart(host, cartId);
                    Assert.Equal(10m, cart.CartItems.Single().UnitPrice);
                    // The ordered cart is done with: the customer gets a new one.
                    Assert.True(cart.IsOrdered);
                    // OpenCart must now hand out a cart other than the ordered one.
                    Assert.NotEqual(cartId, host.OpenCart(null).Id);
                    // The order is also reachable through the customer's login by its id.
                    Assert.Equal(orderId, UserAction.Order(UserServices.FindUser(name), orderId).Id);
                });
            });

            Shop.Scope(host =>
            {
                var order = host.QueryOrders().Single(i => i.Id == orderId && i.Customer.UserName == name);
                // A freshly ordered cart starts as PaymentPending.
                Assert.Equal(OrderStatus.PaymentPending, order.OrderStatus);
                // 3 x 10.00, no tax, 4.5 kg for 5.00 and the payment's 2.00.
                Assert.Equal(new[] { 30m, 5m, 2m, 37m }, new[] { order.SubTotal, order.ShippingCost, order.PaymentMethodCost, order.Total });
                Assert.Equal("Ann", order.FirstName);
                Assert.Equal(payment, order.PaymentName);
                // No save call follows, yet the next scope filters on InProgress and reads the
                // remark, so both commands must store their changes themselves.
                OrderCommand.ChangeStatus(order, OrderStatus.InProgress);
                OrderCommand.UpdateRemark(order, "Gift wrap");
            });

            Shop.Scope(host =>
            {
                var order = host.QueryOrders().Single(i => i.Id == orderId && i.OrderStatus == OrderStatus.InProgress);
                Assert.Equal("Gift wrap", order.Remark);
                var line = order.OrderItems.Single();
                // The line total of 30 is 3 x 10.
                Assert.Equal(new[] { 3m, 10m, 30m }, new[] { line.Quantity, line.UnitPrice, line.Total });
                Assert.Equal("Material=Wool", line.OrderItemCustomFields.Select(i => i.Name + "=" + i.Value).Single());
                Assert.Equal("Size=M", line.OrderItemVariations.Select(i => i.Name + "=" + i.Value).Single());
                // ChangeStatus on an order that was never stored throws KeyNotFoundException.
                Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => OrderCommand.ChangeStatus(Shop.New<IOrder>(), OrderStatus.Cancel));
            });
        }
    }
}
