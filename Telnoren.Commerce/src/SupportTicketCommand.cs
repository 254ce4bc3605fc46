/*
 * Sets the status of support tickets to Closed, GivenUp or InProgress. The single-ticket overloads
 * wrap the ticket in a one-item list and call the list form, so both paths share one update. Each
 * list form builds an update through ToUpdate, sets Status to its target value and executes it
 * inside its own TransactionContext. On any exception it rolls back and rethrows.
 */
using System.Collections.Generic;
using Telnoren.Domain;
using Telnoren.IoC;
using System.Linq.Expressions;


namespace Telnoren.Commerce {
    public static class SupportTicketCommand {

        public static void Close(this ISupportTicket ticket) {
            var items = new List<ISupportTicket> { ticket };
            items.Close();
        }

        public static void GivenUp(this ISupportTicket ticket) {
            var items = new List<ISupportTicket> { ticket };
            items.GivenUp();
        }

        /// <summary>
        /// Status is the only field set, and an exception from Execute rolls back the transaction
        /// for the whole call.
        /// </summary>
        public static void Close(this IEnumerable<ISupportTicket> tickets) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    tickets.ToUpdate()
                        .Set(i => i.Status, SupportStatus.Closed)
                        .Execute();
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }

        public static void GivenUp(this IEnumerable<ISupportTicket> tickets) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    tickets.ToUpdate()
                    .Set(i => i.Status, SupportStatus.GivenUp)
                    .Execute();
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }


        public static void InProgress(this IEnumerable<ISupportTicket> tickets) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    tickets.ToUpdate()
                    .Set(i => i.Status, SupportStatus.InProgress)
                    .Execute();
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
