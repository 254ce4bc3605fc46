using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.AddIn;
using Telnoren.Commerce.Contexts.Carts;
using Telnoren.Commerce.Promotions.Cashback;
using Telnoren.Commerce.Promotions.DiscountByCategory;
using Telnoren.Commerce.Promotions.DiscountByProduct;
using Telnoren.IoC;
using Xunit;

namespace Telnoren.Commerce.Tests
{
    /// <summary>
    /// The promotion add-ins (cashback, discount by category, discount by product),
    /// found by MEF and run by the cart calculator. Rules are made through the rule repository,
    /// their settings stored in the add-ins' own tables; each test removes its rules again, as the
    /// rule screen does, so that no other cart meets them.
    /// </summary>
    public class PromotionTests : IDisposable
    {
        private readonly List<IPromotionRule> rules = new List<IPromotionRule>();

        private IPromotionRule Rule(string promotion, int priority, object settings, params IPromotionRule[] kills)
        {
            var rule = Shop.New<IPromotionRule>();
            rule.Name = Shop.Unique("rule");
            rule.PromotionName = promotion;
            rule.Priority = priority;
            rule.IsEnable = true;
            rule.KillRules = kills.Select(i =>
            {
                var kill = Shop.New<IPromotionRule>();
                kill.Id = i.Id;
                return kill;
            }).ToList();
            Shop.Scope(host => Shop.Save<IPromotionRuleRepository>(repo => repo.Post(rule)));
            rules.Add(rule);
            // The settings row is keyed by the rule's id.
            settings.GetType().GetProperties().First(i => i.Name.EndsWith("RuleId")).SetValue(settings, rule.Id, null);
            using (var connection = Configuration.FindConnection())
            using (var db = new System.Data.Linq.DataContext(connection))
            {
                db.GetTable(settings.GetType()).InsertOnSubmit(settings);
                db.SubmitChanges();
            }
            return rule;
        }

        public void Dispose()
        {
            Shop.Scope(host =>
            {
                var promotions = ObjectContainer.CreateInstances<IPromotion>().ToList();
                // The rules that kill others go first.
                foreach (var rule in Enumerable.Reverse(rules))
                {
                    promotions.Single(i => i.Name == rule.PromotionName).RemoveSettings(rule, null);
                    Shop.Save<IPromotionRuleRepository>(repo => repo.Delete(rule));
                }
            });
        }

        /// <summary>
        /// The cart's totals for each set of line quantities: { SubTotal, TotalDiscount, Discount,
        /// Total } and each line's discount.
        /// </summary>
        private static List<decimal[]> Totals(int[] productIds, params int[][] quantities)
        {
            return Shop.Scope(host =>
            {
                var cart = host.OpenCart(null);
                var lines = productIds.Select(id => Shop.AddLine(host, cart, id, "M", 1)).ToList();
                var totals = new List<decimal[]>();
                foreach (var set in quantities)
                {
                    for (var i = 0; i < lines.Count; i++)
                    {
                        lines[i].Quantity = set[i];
                    }
                    Carts.Calculation.Calculator.Calculate(cart);
                    totals.Add(new[] { cart.SubTotal, cart.TotalDiscount, cart.Discount, cart.Total }.Concat(lines.Select(i => i.Discount)).ToArray());
                }
                return totals;
            });
        }

        [Fact]
        public void Cashback_gives_its_amount_back_only_for_a_goods_total_strictly_inside_its_range()
        {
            var productId = Shop.Product(Shop.ProductType());
            Rule("Cashback", 1, new Promotion_Cashback { FromTotal = 15, ToTotal = 30, ReturnAmount = 3 });
            // 20.00 is inside the range, 30.00 on its upper limit.
            var totals = Totals(new[] { productId }, new[] { 2 }, new[] { 3 });
            Assert.Equal(new[] { 20m, 3, 3, 17, 0 }, totals[0]);
            Assert.Equal(new[] { 30m, 0, 0, 30, 0 }, totals[1]);
        }

        [Fact]
        public void Discounts_by_category_and_by_product_reduce_only_the_lines_of_their_products()
        {
            var type = Shop.ProductType();
            var category = Shop.Scope(host =>
            {
                var made = Shop.New<ICategory>();
                made.Name = Shop.Unique("cat");
                Contexts.Categories.EditorBehavior.Post(host, made);
                return Contexts.Categories.VistorBehavior.QueryCategories(host).Single(i => i.Name == made.Name);
            });
            var inCategory = Shop.Product(type, category: category);
            var other = Shop.Product(type);
            Rule("DiscountByCategory", 1, new Promotion_DiscountByCategory { ReduceType = 2, ReduceValue = 0.2m, CategoryId = category.Id });
            Rule("DiscountByProduct", 2, new Promotion_DiscountByProduct { ReduceType = 1, ReduceValue = 1.5m, ProductId = other });

            // 20% of the category's line (2 x 10.00), a fee of 1.50 off the other product's line.
            var totals = Totals(new[] { inCategory, other }, new[] { 2, 1 });
            Assert.Equal(new[] { 30m, 5.5m, 0, 24.5m, 4, 1.5m }, totals[0]);
        }

        [Fact]
        public void A_rule_runs_through_its_last_day_and_not_after_it()
        {
            var productId = Shop.Product(Shop.ProductType());
            var endsToday = Rule("DiscountByProduct", 1, new Promotion_DiscountByProduct { ReduceType = 1, ReduceValue = 1, ProductId = productId });
            var ended = Rule("DiscountByProduct", 2, new Promotion_DiscountByProduct { ReduceType = 1, ReduceValue = 2, ProductId = productId });
            endsToday.StartDate = endsToday.EndDate = DateTime.Today;
            ended.StartDate = ended.EndDate = DateTime.Today.AddDays(-1);
            Shop.Scope(host => Shop.Save<IPromotionRuleRepository>(repo => { repo.Put(endsToday); repo.Put(ended); }));

            // Only the fee of 1.00 of the rule dated today.
            Assert.Equal(new[] { 10m, 1, 0, 9, 1 }, Totals(new[] { productId }, new[] { 1 })[0]);
        }

        [Fact]
        public void A_rule_that_applies_stops_the_rules_it_kills_and_one_that_does_not_stops_none()
        {
            var productId = Shop.Product(Shop.ProductType());
            var byProduct = Rule("DiscountByProduct", 2, new Promotion_DiscountByProduct { ReduceType = 1, ReduceValue = 2, ProductId = productId });
            Rule("Cashback", 1, new Promotion_Cashback { FromTotal = 50, ReturnAmount = 5 }, byProduct);

            // 20.00 gets no cashback, so the product's fee applies; 60.00 gets the cashback only.
            var totals = Totals(new[] { productId }, new[] { 2 }, new[] { 6 });
            Assert.Equal(new[] { 20m, 2, 0, 18, 2 }, totals[0]);
            Assert.Equal(new[] { 60m, 5, 5, 55, 0 }, totals[1]);
        }
    }
}
