/*
 * Queryable tax storage with post, put and delete operations.
 */
using System.Linq;

namespace Telnoren.Commerce
{
    public interface ITaxRepository
    {
        IQueryable<ITax> Taxes { get; }
        void Post(ITax tax);
        void Put(ITax tax);
        void Delete(ITax tax);
    }
}
