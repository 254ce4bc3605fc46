/*
 * Plugs the discount into the promotion engine as an exported IPromotion. Execute loads the rule's
 * saved row and, if one exists, lowers the subtotal of each cart item in the saved category by a
 * fixed fee or by a fraction. It then adds the total cut to the context's Discount and takes it
 * from Total. RemoveSettings deletes the rule's row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.AddIn;
using Telnoren.Commerce.Promotions.DiscountByCategory.Models;

namespace Telnoren.Commerce.Promotions.DiscountByCategory
{
    [System.ComponentModel.Composition.Export(typeof(IPromotion))]
    public class DiscountByCategoryPromotion : IPromotion
    {
        public string Name
        {
            get { return "DiscountByCategory"; }
        }
        public string HeadLine
        {
            get { return "DiscountByCategory"; }
        }

        public IPromotionViews Views
        {
            get { return new DiscountByCategoryView(); }
        }


        public bool Execute(IPromotionRule rule, Telnoren.Connect.User user, PromotionContext context)
        {
            // Returns false with no changes when the rule has no saved row; any ReduceType other
            // than ByFee takes the percent path.
            var promotion = Services.Current.Find(rule);
            if (promotion != null)
            {
                if (promotion.ReduceType == (int)ReduceType.ByFee)
                {
                    return DiscountByFee(promotion, context);
                }
                else
                {
                    return DiscountByPercent(promotion, context);
                }
            }
            else return false;
        }


        public void RemoveSettings(IPromotionRule rule, Telnoren.Connect.User user)
        {
            Services.Current.Remove(rule);
        }


        /// <summary>
        /// For each matching item the cut is SubTotal times ReduceValue: a SubTotal of 200 at 0.15
        /// loses 30 and becomes 170, and that 30 is added to Discount and taken from Total.
        /// Discount and Total change only if at least one item matched.
        /// </summary>
        private bool DiscountByPercent(Promotion_DiscountByCategory rule, PromotionContext context)
        {
            var result = false;
            var discount = 0.0m;
            if (context.Items != null && context.Items.Count > 0)
            {
                foreach (var item in context.Items)
                {
                    if (item.Product.Categories.Where(c => c.Id == rule.CategoryId).Count() > 0)
                    {
                        result = true;
                        var p = item.SubTotal * rule.ReduceValue;
                        item.SubTotal -= p;
                        discount += p;
                    }
                }
            }
            if (result)
            {
                context.Discount += discount;
                context.Total -= discount;
            }
            return result;
        }

        /// <summary>
        /// Takes ReduceValue once from each matching item, whatever its amount: with a value of 5
        /// and two matching items, each SubTotal drops by 5, Discount rises by 10 and Total falls
        /// by 10.
        /// </summary>
        private bool DiscountByFee(Promotion_DiscountByCategory rule, PromotionContext context)
        {
            var result = false;
            var discount = 0.0m;
            if (context.Items != null && context.Items.Count > 0)
            {
                foreach (var item in context.Items)
                {
                    if (item.Product.Categories.Where(c => c.Id == rule.CategoryId).Count() > 0)
                    {
                        result = true;
                        var p = rule.ReduceValue;
                        item.SubTotal -= p;
                        discount += p;
                    }
                }
            }
            if (result)
            {
                context.Discount += discount;
                context.Total -= discount;
            }
            return result;
        }
    }
}
