/*
 * Declares review storage; the editor's Post, Put and Delete each wrap one call here in a
 * transaction.
 */
using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for product reviews.
    /// </summary>
    public interface IProductReviewRepository
    {
        IQueryable<IProductReview> ProductReviews { get; }
        void Post(IProductReview productReview);
        void Put(IProductReview productReview);
        void Delete(IProductReview productReview);
    }
}
