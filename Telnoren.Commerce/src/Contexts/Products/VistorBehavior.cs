using System.Linq;

namespace Telnoren.Commerce.Contexts.Products
{
    public static class VistorBehavior
    {
        /// <summary>
        /// Returns the repository query without running it, so callers can add filters before it
        /// executes.
        /// </summary>
        public static IQueryable<IProduct> QueryProducts(this IVistor actor)
        {
            return Telnoren.IoC.ContextContainer.Current.Resolve<IProductRepository>().Products;
        }

        /// <summary>
        /// All reviews, published or not; the storefront filters on IsPublished.
        /// </summary>
        public static IQueryable<IProductReview> QueryProductReviews(this IVistor actor)
        {
            return Telnoren.IoC.ContextContainer.Current.Resolve<IProductReviewRepository>().ProductReviews;
        }
    }
}
