using System;
using System.Collections.Generic;
using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Single-field changes of a stored order. The order is looked up by its Id, so a posted
    /// object carrying only the Id is enough.
    /// </summary>
    public static class OrderCommand
    {
        public static void ChangeStatus(IOrder order, OrderStatus status)
        {
            var host = new ServiceHost();
            var stored = Find(host, order);
            stored.OrderStatus = status;
            Telnoren.Commerce.Contexts.Orders.EditorBehavior.Put(host, stored);
            order.OrderStatus = status;
        }

        public static void UpdateRemark(IOrder order, string remark)
        {
            var host = new ServiceHost();
            var stored = Find(host, order);
            stored.Remark = remark;
            Telnoren.Commerce.Contexts.Orders.EditorBehavior.Put(host, stored);
            order.Remark = remark;
        }

        /// <summary>
        /// Throws ArgumentNullException for no order and KeyNotFoundException for an unknown Id.
        /// </summary>
        private static IOrder Find(ServiceHost host, IOrder order)
        {
            if (order == null)
            {
                throw new ArgumentNullException("order");
            }
            var id = order.Id;
            var stored = Telnoren.Commerce.Contexts.Orders.VistorBehavior.QueryOrders(host).Where(i => i.Id == id).FirstOrDefault();
            if (stored == null)
            {
                throw new KeyNotFoundException("Order: " + id);
            }
            return stored;
        }
    }
}
