/*
 * Declares reading product images as a query and writing them one image at a time.
 */
using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for product images.
    /// </summary>
    public interface IProductImageRepository
    {
        /// <summary>
        /// As an IQueryable, it lets callers add filters before it runs.
        /// </summary>
        IQueryable<IProductImage> ProductImages { get; }
        void Post(IProductImage productImage);
        void Put(IProductImage productImage);
        void Delete(IProductImage productImage);
    }
}
