/*
 * Kinds of discount, stored as integers in the entity's ReduceType column.
 */
using System.Web;

namespace Telnoren.Commerce.Promotions.DiscountByProduct.Models
{
    public enum ReduceType
    {
        ByFee = 1,
        ByPercent = 2
    }
}
