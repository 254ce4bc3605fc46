/*
 * Storage for support tickets, queried through IQueryable and changed by post, put and delete
 * calls.
 */
using System.Linq;

namespace Telnoren.Commerce
{
    public interface ISupportTicketRepository
    {
        IQueryable<ISupportTicket> SupportTickets { get; }
        void Post(ISupportTicket supportTicket);
        void Put(ISupportTicket supportTicket);
        void Delete(ISupportTicket supportTicket);
    }
}
