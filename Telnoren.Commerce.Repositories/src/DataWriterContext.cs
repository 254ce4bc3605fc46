namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// The data context of one request or scope (ContextContainer.Current.Resolve), on a new
    /// connection to the shop database. Resolving it enlists it with the scope's
    /// TransactionContext, which opens the connection and sets Transaction.
    /// </summary>
    public class DataWriterContext : CommerceDataContext, Telnoren.Domain.IUnitOfWork
    {
        public DataWriterContext()
            : base(Configuration.FindConnection())
        {
        }
    }
}
