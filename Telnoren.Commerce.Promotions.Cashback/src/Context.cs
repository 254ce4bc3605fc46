/*
 * Wraps a CashbackDataContext to read and delete the cashback settings row keyed by a promotion
 * rule's Id, and each instance opens its own data context.
 */
using System.Linq;

namespace Telnoren.Commerce.Promotions.Cashback
{
    class Context
    {
        public Context()
        {
            DataContext = new CashbackDataContext(Configuration.FindConnection());
        }

        public CashbackDataContext DataContext { get; set; }

        public Promotion_Cashback Find(IPromotionRule rule)
        {
            return (from i in DataContext.Promotion_Cashbacks where i.PromotionRuleId == rule.Id select i).FirstOrDefault();
        }

        public void Remove(IPromotionRule rule)
        {
            var query = from i in DataContext.Promotion_Cashbacks where i.PromotionRuleId == rule.Id select i;
            // Queues every matching row for deletion, or none if there is no row, and nothing
            // reaches the database until SubmitChanges runs.
            DataContext.Promotion_Cashbacks.DeleteAllOnSubmit(query); 
            DataContext.SubmitChanges();
        }
    }
}
