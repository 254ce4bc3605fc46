/*
 * Saves a guest cart through the host over several scopes, so each check reads what the last scope
 * stored. It covers line prices by size, tax that depends on the state, and weight-banded
 * shipping. It also covers line edits and removal, reopening by id, deleting, and posting a new
 * cart together with its lines.
 */
using System.Linq;
using Telnoren.Commerce.Contexts.Carts;
using Xunit;

namespace Telnoren.Commerce.Tests
{
    public class CartTests
    {
        [Fact]
        public void Cart_lines_are_saved_with_their_price_and_totalled_with_tax_and_shipping()
        {
            // The product is made with a tax from Shop.Tax, which supplies the tax rates the
            // totals below use.
            var productId = Shop.Product(Shop.ProductType(), Shop.Tax());
            var shippingId = Shop.Shipping();
            var cartId = Shop.Scope(host =>
            {
                // A guest's new cart.
                var cart = host.OpenCart(null);
                cart.Country = "United States";
                cart.State = "CA";
                cart.Shipping = Contexts.Shippings.VistorBehavior.QueryShippings(host).Single(i => i.Id == shippingId);
                Shop.AddLine(host, cart, productId, "M", 2);
                // Put stores the cart, and the next scope loads it again with FindCart.
                host.Put(cart);
                return cart.Id;
            });

            Shop.Scope(host =>
            {
                var cart = Shop.FindCart(host, cartId);
                var line = cart.CartItems.Single();
                Assert.Equal(10m, line.UnitPrice);
                // 2 x 10.00, 20% Californian tax, 3 kg shipped for 5.00.
                Assert.Equal(new[] { 20m, 4m, 24m }, new[] { line.SubTotal, line.TaxCost, line.Total });
                Assert.Equal(new[] { 20m, 4m, 5m, 29m }, new[] { cart.SubTotal, cart.TotalTaxCost, cart.ShippingCost, cart.Total });

                // The stored line's quantity is changed in place, and a size S line is added
                // beside it, before both are put back together.
                line.Quantity = 10;
                Shop.AddLine(host, cart, productId, "S", 1);
                host.Put(cart);
            });

            Shop.Scope(host =>
            {
                var cart = Shop.FindCart(host, cartId);
                Assert.Equal(new[] { 1, 10 }, cart.CartItems.Select(i => i.Quantity).OrderBy(i => i));
                // Size S is priced at 12.00, unlike M at 10.00.
                Assert.Equal(12m, cart.CartItems.Single(i => i.Quantity == 1).UnitPrice);
                // Without the size S line: 100.00, 15 kg in the second band; outside California the
                // tax's own 10%.
                cart.State = "NY";
                cart.CartItems.RemoveAll(i => i.Quantity == 1);
                host.Put(cart);
                // These totals are checked right after Put, in the same scope, with the S line
                // removed and the state changed.
                Assert.Equal(new[] { 100m, 10m, 9m, 119m }, new[] { cart.SubTotal, cart.TotalTaxCost, cart.ShippingCost, cart.Total });
            });

            Shop.Scope(host =>
            {
                var cart = Shop.FindCart(host, cartId);
                // Only the quantity-10 line comes back, so both the removal and the new quantity
                // were stored.
                Assert.Equal(10, cart.CartItems.Single().Quantity);
                // A guest may reopen the cart by its id.
                Assert.Equal(cartId, host.OpenCart(cartId).Id);
                host.Delete(cart);
                Assert.False(host.QueryCarts().Any(i => i.Id == cartId));
            });

            // A new cart posted with its lines keeps them.
            var postedId = Shop.Scope(host =>
            {
                // A cart that has never been stored is made with New and saved with Post, not Put.
                var cart = Shop.New<ICart>();
                cart.Shipping = Contexts.Shippings.VistorBehavior.QueryShippings(host).Single(i => i.Id == shippingId);
                Shop.AddLine(host, cart, productId, "S", 3);
                host.Post(cart);
                return cart.Id;
            });
            Shop.Scope(host => Assert.Equal(3, Shop.FindCart(host, postedId).CartItems.Single().Quantity));
        }
    }
}
