namespace Telnoren.Commerce.Contexts.Payments
{
    public static class EditorBehavior
    {
        /// <summary>
        /// Runs in its own transaction, or joins the one already open. On any failure it rolls back
        /// and rethrows the original exception.
        /// </summary>
        public static void Post(this IEditor actor, IPayment payment)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IPaymentRepository>();
                    repo.Post(payment);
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
        /// Payments are found by MethodName, so the method name itself cannot change here.
        /// </summary>
        public static void Put(this IEditor actor, IPayment payment)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IPaymentRepository>();
                    repo.Put(payment);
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
        /// The payment is found by MethodName; an object carrying only the name is enough.
        /// </summary>
        public static void Delete(this IEditor actor, IPayment payment)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IPaymentRepository>();
                    repo.Delete(payment);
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
