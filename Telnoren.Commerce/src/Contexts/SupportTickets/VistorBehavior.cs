/*
 * Lets a visitor query, add, change and remove support tickets. The query returns the repository's
 * IQueryable unexecuted, so filters the caller composes run only when it is enumerated. Each write
 * resolves the repository inside its own TransactionContext and commits after the single
 * repository call. On any exception it rolls back and rethrows.
 */
using System.Linq;
using System.Linq.Expressions;
using Telnoren.Domain;
using Telnoren.IoC;


namespace Telnoren.Commerce.Contexts.SupportTickets {
    public static class VistorBehavior {

        public static IQueryable<ISupportTicket> QuerySupportTickets(this IVistor actor) {
            return ContextContainer.Current.Resolve<ISupportTicketRepository>().SupportTickets;
        }

        /// <summary>
        /// Post, Put and Delete pass the ticket straight to the repository; no field checks or
        /// status rules are applied here.
        /// </summary>
        public static void Post(this IVistor actor, ISupportTicket item) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    var repos = ContextContainer.Current.Resolve<ISupportTicketRepository>();
                    repos.Post(item);
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }

        public static void Put(this IVistor actor, ISupportTicket item) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    var repos = ContextContainer.Current.Resolve<ISupportTicketRepository>();
                    repos.Put(item);
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Delete hands over the whole ticket rather than an Id, so the caller needs the ticket
        /// object itself.
        /// </summary>
        public static void Delete(this IVistor actor, ISupportTicket item) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    var repos = ContextContainer.Current.Resolve<ISupportTicketRepository>();
                    repos.Delete(item);
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }
    }
}
