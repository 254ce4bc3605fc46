using System.Linq;

namespace Telnoren.Commerce.Contexts.Accounts
{
    public static class EditorBehavior
    {
        /// <summary>
        /// Returns the repository query without running it. An administrator is a login name with a
        /// row here.
        /// </summary>
        public static IQueryable<IAdministrator> QueryAdministrators(this IEditor actor)
        {
            return Telnoren.IoC.ContextContainer.Current.Resolve<IAccountRepository>().Administrators;
        }

        /// <summary>
        /// Makes a login name an administrator. The database's unique index refuses a second row
        /// for a name that already is one.
        /// </summary>
        public static void Post(this IEditor actor, IAdministrator administrator)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IAccountRepository>();
                    repo.Post(administrator);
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
        /// The row is found by UserName.
        /// </summary>
        public static void Delete(this IEditor actor, IAdministrator administrator)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IAccountRepository>();
                    repo.Delete(administrator);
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
