using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Cart lines on their own. Delete only queues the removal; it is written with the next
    /// submit of the data context.
    /// </summary>
    public interface ICartItemRepository
    {
        IQueryable<ICartItem> CartItems { get; }
        void Delete(ICartItem cartItem);
    }
}
