// Stands in for the maker's Telnoren.Domain unit-of-work contract: what a data context offers so
// that TransactionContext can run its work inside one database transaction.
using System.Data.Common;

namespace Telnoren.Domain
{
    /// <summary>
    /// A data context with its own connection. System.Data.Linq.DataContext has exactly these
    /// members, so a LINQ to SQL context implements this by declaring it. ContextContainer.Resolve
    /// enlists every IUnitOfWork it creates.
    /// </summary>
    public interface IUnitOfWork
    {
        DbConnection Connection { get; }

        DbTransaction Transaction { get; set; }

        void SubmitChanges();
    }
}
