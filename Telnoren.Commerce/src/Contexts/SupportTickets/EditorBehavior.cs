namespace Telnoren.Commerce.Contexts.SupportTickets
{
    public static class EditorBehavior
    {
        /// <summary>
        /// Stores the ticket with its status and replies; new replies are added, missing ones removed.
        /// Runs in its own transaction, or joins the one already open.
        /// </summary>
        public static void Put(this IEditor actor, ISupportTicket item)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ISupportTicketRepository>();
                    repo.Put(item);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes the ticket with its replies.
        /// </summary>
        public static void Delete(this IEditor actor, ISupportTicket item)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ISupportTicketRepository>();
                    repo.Delete(item);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }
    }
}
