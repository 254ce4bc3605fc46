using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for orders and their items.
    /// </summary>
    public interface IOrderRepository
    {
        IQueryable<IOrder> Orders { get; }
        void Post(IOrder order);
        void Put(IOrder order);
        void Delete(IOrder order);
    }
}
