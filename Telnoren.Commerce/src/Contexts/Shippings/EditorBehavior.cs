/*
 * Editor operations that create, update and delete shipping records. Each method creates a new
 * transaction context, resolves the shipping repository, makes exactly one repository call and
 * commits. On any exception it rolls back and rethrows.
 */
using Telnoren.Commerce.Shippings;

namespace Telnoren.Commerce.Contexts.Shippings
{
    public static class EditorBehavior
    {
        public static void Post(this IEditor actor, IShipping shipping)
        {
            using(var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IShippingRepository>();
                    // Commit runs only after the repository call returns, so a failed Post leaves
                    // nothing committed by this context.
                    repo.Post(shipping);
                    context.Commit();
                }
                catch
                {
                    // A bare throw keeps the original exception and its stack trace for the caller
                    // after the rollback.
                    context.Rollback();
                    throw;
                }
            }
        }

        public static void Put(this IEditor actor, IShipping shipping)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IShippingRepository>();
                    // Saves the shipping object as given, with no lookup or field copying
                    // beforehand.
                    repo.Put(shipping);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }


        public static void Delete(this IEditor actor, IShipping shipping)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IShippingRepository>();
                    // Deletes using the passed shipping object; the repository decides how it is
                    // matched to a stored record.
                    repo.Delete(shipping);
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
