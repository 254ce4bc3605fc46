using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for addresses. Writes name the customer that owns the address.
    /// </summary>
    public interface IAddressRepository
    {
        IQueryable<IAddress> Addresses { get; }
        void Post(int customerId, IAddress address);
        void Put(int customerId, IAddress address);
        void Delete(int customerId, IAddress address);
    }
}
