namespace Telnoren.Commerce.Contexts.Categories
{
    public static class EditorBehavior
    {
        /// <summary>
        /// Runs in its own transaction, or joins the one already open. On any failure it rolls back
        /// and rethrows the original exception.
        /// </summary>
        public static void Post(this IEditor actor, ICategory category)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICategoryRepository>();
                    repo.Post(category);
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
        /// Updates the category, including its Parent.
        /// Same commit-or-rollback pattern as Post.
        /// </summary>
        public static void Put(this IEditor actor, ICategory category)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICategoryRepository>();
                    repo.Put(category);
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
        /// Same commit-or-rollback pattern as Post.
        /// </summary>
        public static void Delete(this IEditor actor, ICategory category)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICategoryRepository>();
                    repo.Delete(category);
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
