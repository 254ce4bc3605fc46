/*
 * Checks that the generic delete command removes order items, a variation's validation rules and a
 * whole product type, each batch in its own scope, with a later scope confirming each removal. The
 * Delete helper resolves the command for the element type from the container, hands it the items
 * as a list-backed queryable and runs Execute inside a transaction that it then commits.
 */
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.Contexts.Orders;
using Telnoren.Commerce.Contexts.ProductTypes;
using Telnoren.Domain;
using Telnoren.IoC;
using Xunit;

namespace Telnoren.Commerce.Tests
{
    public class DeleteCommandTests
    {
        private static void Delete<T>(IEnumerable<T> items)
        {
            var command = ObjectContainer.CreateInstance<IEntityDeleteCommand<T>>();
            // ToList fixes the items before AsQueryable, so the command gets a list that is
            // already built.
            command.EntitySet = items.ToList().AsQueryable();
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>())
            {
                command.Execute();
                tran.Commit();
            }
        }

        [Fact]
        public void Delete_commands_remove_order_items_validation_rules_and_product_types()
        {
            var typeName = Shop.ProductType();
            var name = Shop.Customer();
            var orderId = Shop.Scope(host =>
            {
                var order = Shop.New<IOrder>();
                order.Customer = Shop.FindCustomer(host, name);
                var item = Shop.New<IOrderItem>();
                item.ProductName = "Gift card";
                item.Quantity = 1;
                item.UnitPrice = 25;
                order.OrderItems = new List<IOrderItem> { item };
                Contexts.Orders.EditorBehavior.Post(host, order);
                return order.Id;
            });

            Shop.Scope(host =>
            {
                var order = host.QueryOrders().Single(i => i.Id == orderId);
                // The total of 25 is the single line of 1 x 25.
                Assert.Equal(25m, order.Total);
                Delete(order.OrderItems);
                // Only the variation's rules are deleted; the custom field keeps its rules so that
                // the next scope can show the command touched nothing else.
                Delete(Shop.FindProductType(host, typeName).Variations.Single().ValidationRules);
            });

            Shop.Scope(host =>
            {
                Assert.Empty(host.QueryOrders().Single(i => i.Id == orderId).OrderItems);
                var type = Shop.FindProductType(host, typeName);
                Assert.Empty(type.Variations.Single().ValidationRules);
                // Exactly one rule is still on the custom field, so only the rules passed in were
                // removed.
                Assert.Single(type.CustomFields.Single().ValidationRules);
                // The whole product type goes last, after its rules were checked.
                Delete(new[] { type });
            });

            Shop.Scope(host =>
            {
                Assert.False(host.QueryProductTypes().Any(i => i.Name == typeName));
            });
        }
    }
}
