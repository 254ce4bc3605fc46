using System;
using Telnoren.Commerce.Carts.Calculation;

namespace Telnoren.Commerce.Contexts.Orders
{
    public static class EditorBehavior
    {
        /// <summary>
        /// Stores an order entered by an editor. The order is dated now and its totals are
        /// calculated from its items first, as a cart's are before it is saved.
        /// </summary>
        public static void Post(this IEditor actor, IOrder order)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IOrderRepository>();
                    order.OrderDate = DateTime.Now;
                    Calculator.Calculate(order);
                    repo.Post(order);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Stores the order as given, e.g. a new status; totals are not recalculated.
        /// </summary>
        public static void Put(this IEditor actor, IOrder order)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IOrderRepository>();
                    repo.Put(order);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Works out the item and order totals of an order that is not saved, the same way a cart's
        /// are, so an editor can see them before posting it.
        /// </summary>
        public static void UpdateTotal(this IEditor actor, IOrder order)
        {
            Calculator.Calculate(order);
        }
    }
}
