/*
 * Wraps one DiscountDataContext built from the connection that Configuration.FindConnection
 * returns, and looks up or deletes the settings row keyed by a promotion rule id. Both lookups
 * return null when no row exists for that id.
 */
using Telnoren.Commerce.Promotions.DiscountByCategory.Models;
using System.Linq;

namespace Telnoren.Commerce.Promotions.DiscountByCategory
{
    class Context
    {
        public Context()
        {
            this.DataContext = new DiscountDataContext(Configuration.FindConnection());
        }

        public DiscountDataContext DataContext { get; set; }

        public Promotion_DiscountByCategory Find(IPromotionRule rule)
        {
            return this.DataContext.Promotion_DiscountByCategories.Where(d => d.DiscountRuleId == rule.Id).FirstOrDefault();
        }
        public Promotion_DiscountByCategory Find(int ruleId)
        {
            return this.DataContext.Promotion_DiscountByCategories.Where(d => d.DiscountRuleId == ruleId).FirstOrDefault();
        }
        

        public void Remove(IPromotionRule rule)
        {
            // Deletes every row whose DiscountRuleId matches and submits at once, so the delete is
            // written before this returns; with no match nothing is deleted.
            var target = this.DataContext.Promotion_DiscountByCategories.Where(i => i.DiscountRuleId == rule.Id);
            this.DataContext.Promotion_DiscountByCategories.DeleteAllOnSubmit(target);
            this.DataContext.SubmitChanges();
        }
    }
}
