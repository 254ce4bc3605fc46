namespace Telnoren.Commerce.Contexts.Products
{
    public static class EditorBehavior
    {
        /// <summary>
        /// Stores a visitor's question; the question must name its Product.
        /// Runs in its own transaction, or joins the one already open.
        /// </summary>
        public static void Post(this IEditor actor, IProductQuestion question)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IProductQuestionRepository>();
                    repo.Post(question);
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
        /// Stores a review; it must name its Product, Order and Customer.
        /// </summary>
        public static void Post(this IEditor actor, IProductReview review)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IProductReviewRepository>();
                    repo.Post(review);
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
        /// Updates a review, e.g. to publish or unpublish it. The customer is kept.
        /// </summary>
        public static void Put(this IEditor actor, IProductReview review)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IProductReviewRepository>();
                    repo.Put(review);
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
        public static void Delete(this IEditor actor, IProductReview review)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<IProductReviewRepository>();
                    repo.Delete(review);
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
