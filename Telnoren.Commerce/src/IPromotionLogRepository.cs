/*
 * Declares reading promotion logs as a query and writing them one log at a time.
 */
using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for promotion logs.
    /// </summary>
    public interface IPromotionLogRepository
    {
        /// <summary>
        /// A query, so callers can filter it, e.g. by order, before it runs.
        /// </summary>
        IQueryable<IPromotionLog> PromotionLogs { get; }
        void Post(IPromotionLog promotionLog);
        void Put(IPromotionLog promotionLog);
        void Delete(IPromotionLog promotionLog);
    }
}
