using System.Linq;
using Telnoren.Commerce.Contexts.Orders;

namespace Telnoren.Commerce.Services
{
    public class OrderService : ServiceBase
    {
        /// <summary>
        /// The customer's order with this id, if it is in the given status and holds the product;
        /// otherwise null.
        /// </summary>
        public IOrder GetOrderForReview(int orderId, int customerId, int productId, OrderStatus status)
        {
            var order = Telnoren.Commerce.Contexts.Orders.VistorBehavior.QueryOrders(Actor)
                            .Where(i => i.Id == orderId && i.Customer.Id == customerId)
                            .FirstOrDefault();

            // Status and items are checked on the loaded order.
            if (order == null || order.OrderStatus != status || !order.OrderItems.Any(i => i.ProductId == productId))
            {
                return null;
            }
            return order;
        }
    }
}
