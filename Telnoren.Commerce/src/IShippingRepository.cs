/*
 * Storage for shippings, exposed as a queryable set with post, put and delete operations.
 */
using System.Linq;

namespace Telnoren.Commerce
{
    public interface IShippingRepository
    {
        IQueryable<IShipping> Shippings { get; }
        void Post(IShipping shipping);
        void Put(IShipping shipping);
        void Delete(IShipping shipping);
    }
}
