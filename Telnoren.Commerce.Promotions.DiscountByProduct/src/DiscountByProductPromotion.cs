/*
 * MEF-exported IPromotion that applies a rule's stored discount to cart items of one product.
 * Execute loads the rule's settings through Services.Current. A ByFee setting takes a fixed amount
 * off each matching item's SubTotal, and any other setting is treated as a percent. Each helper
 * adds the summed reduction to context.Discount, subtracts it from context.Total, and returns
 * whether any item matched. RemoveSettings deletes the stored row for the rule.
 */
#region Telnoren.Commerce.Promotions.DiscountByProduct.DiscountByProductPromotion

#region using directives
using System.Collections.Generic;
using Telnoren.Commerce.AddIn;
using Telnoren.Connect;
using System.ComponentModel.Composition;
using Telnoren.Globalization;
using Telnoren.Commerce.Promotions.DiscountByProduct.Models;
#endregion

namespace Telnoren.Commerce.Promotions.DiscountByProduct
{
    [Export(typeof(IPromotion))]
    public class DiscountByProductPromotion : IPromotion
    {
        public string Name
        {
            get { return "DiscountByProduct"; }
        }
         
        public string HeadLine
        {
            get { return "DiscountByProduct"; }
        }

        public IPromotionViews Views
        {
            get { return new DiscountByProductView(); }
        }

        public bool Execute(IPromotionRule rule, User user, PromotionContext context)
        {
            var discountRule = Services.Current.Find(rule);
            if (discountRule != null)
            {
                // Any ReduceType other than 1, including unknown values, takes the percent branch.
                if (discountRule.ReduceType == (int)ReduceType.ByFee)
                {
                    return DiscountByFee(discountRule, context);
                }
                else
                {
                    return DiscountByPercent(discountRule, context);
                }
            }
            // With no stored settings the context is left untouched and the rule reports no
            // effect.
            return false;
        }

        public void RemoveSettings(IPromotionRule rule, User user)
        {
            Services.Current.Remove(rule);
        }

        private bool DiscountByPercent(Promotion_DiscountByProduct rule, PromotionContext context)
        {
            bool hasChange = false;
            decimal discount = 0;
            if (context.Items != null && context.Items.Count > 0)
            {
                foreach (PromotionItem item in context.Items)
                {
                    if (item.Product.Id == rule.ProductId)
                    {
                        hasChange = true;
                        // ReduceValue is a fraction. For example, SubTotal 80 with 0.25 gives a
                        // reduction of 20, so SubTotal becomes 60 and 20 is added to the discount.
                        decimal reduceValue = item.SubTotal * rule.ReduceValue;
                        item.SubTotal -= reduceValue;
                        discount += reduceValue;
                    }
                }
            }
            // Totals change only when at least one item matched, and then by the sum of all
            // per-item reductions.
            if (hasChange)
            {
                context.Discount += discount;
                context.Total -= discount;
            }
            return hasChange;
        }

        private bool DiscountByFee(Promotion_DiscountByProduct rule, PromotionContext context)
        {
            bool hasChange = false;
            decimal discount = 0;
            if (context.Items != null && context.Items.Count > 0)
            {
                foreach (PromotionItem item in context.Items)
                {
                    if (item.Product.Id == rule.ProductId)
                    {
                        hasChange = true;
                        // The same amount comes off once per matching item, whatever that item's
                        // SubTotal is. For example, two matching items with ReduceValue 5 give a
                        // discount of 10.
                        decimal reduceValue = rule.ReduceValue;
                        item.SubTotal -= reduceValue;
                        discount += reduceValue;
                    }
                }
            }
            if (hasChange)
            {
                context.Discount += discount;
                context.Total -= discount;
            }
            return hasChange;
        }
    }
}

#endregion
