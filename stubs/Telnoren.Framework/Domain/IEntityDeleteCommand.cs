// Stands in for the maker's Telnoren.Domain set-based delete contract.
using System.Linq;

namespace Telnoren.Domain
{
    /// <summary>
    /// Deletes every entity of EntitySet in one statement when Execute runs.
    /// </summary>
    public interface IEntityDeleteCommand<T>
    {
        IQueryable<T> EntitySet { get; set; }

        void Execute();
    }
}
