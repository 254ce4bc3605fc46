using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for customer records.
    /// </summary>
    public interface ICustomerRepository
    {
        IQueryable<ICustomer> Customers { get; }
        void Post(ICustomer customer);
        void Put(ICustomer customer);
        void Delete(ICustomer customer);
    }
}
