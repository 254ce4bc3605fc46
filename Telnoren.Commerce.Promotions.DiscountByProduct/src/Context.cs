/*
 * Gives access to the stored discount-by-product settings through a LINQ to SQL context whose
 * connection comes from Configuration.FindConnection. The two Find overloads return the first row
 * whose DiscountRuleId matches, or null when none does. Remove deletes the matching rows and
 * submits at once. DataContext exposes the same context, so callers can query it and submit their
 * own changes.
 */
#region Telnoren.Commerce.Promotions.DiscountByProduct.Context

#region using directives
using System.Linq;
using System.Configuration;
using System.Linq.Expressions;
using System.Data.Linq;
#endregion

namespace Telnoren.Commerce.Promotions.DiscountByProduct
{
    class Context
    {
        DiscountByProductDataContext promotionData = null;

        public Context()
        {
            promotionData = new DiscountByProductDataContext(Configuration.FindConnection());
        }

        public DiscountByProductDataContext DataContext
        {
            get
            {
                return promotionData;
            }
            set
            {
                promotionData = value;
            }
        }

        public Promotion_DiscountByProduct Find(IPromotionRule rule)
        {
            return (from d in promotionData.Promotion_DiscountByProducts
                    where d.DiscountRuleId == rule.Id
                    select d).FirstOrDefault();
        }

        public Promotion_DiscountByProduct Find(int ruleId)
        {
            return (from d in promotionData.Promotion_DiscountByProducts
                    where d.DiscountRuleId == ruleId
                    select d).FirstOrDefault();
        }

        public void Remove(IPromotionRule rule)
        {
            var fitems = from i in promotionData.Promotion_DiscountByProducts
                         where i.DiscountRuleId == rule.Id
                         select i;
            // DeleteAllOnSubmit only queues the deletes, and SubmitChanges then commits them along
            // with any other changes pending on this shared context.
            promotionData.Promotion_DiscountByProducts.DeleteAllOnSubmit(fitems);
            promotionData.SubmitChanges();
        }
    }
}

#endregion
