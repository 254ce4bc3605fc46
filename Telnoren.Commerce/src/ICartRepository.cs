using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for carts and their items.
    /// </summary>
    public interface ICartRepository
    {
        IQueryable<ICart> Carts { get; }
        void Post(ICart cart);
        void Put(ICart cart);
        void Delete(ICart cart);
    }
}
