using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.AddIn;
using Telnoren.IoC;

namespace Telnoren.Commerce.Carts.Calculation
{
    /// <summary>
    /// Works out the money of a cart or an order. Per line: SubTotal = UnitPrice x Quantity, the
    /// promotions' line Discount, TaxCost on what is left after the discount, and
    /// Total = SubTotal - Discount + TaxCost. For the whole: SubTotal of the goods, TotalDiscount of
    /// all promotions (Discount is the part not given on a line), TotalTaxCost, ShippingCost by the
    /// shipping method's weight bands, PaymentMethodCost by the payment's surcharge, and
    /// Total = SubTotal - TotalDiscount + TotalTaxCost + ShippingCost + PaymentMethodCost.
    /// Tax and surcharge percentages are percent values (8 is 8%); money is rounded to cents.
    /// </summary>
    public static class Calculator
    {
        /// <summary>
        /// Fills the totals of the cart and of each of its items.
        /// </summary>
        public static void Calculate(ICart cart)
        {
            if (cart == null)
            {
                throw new ArgumentNullException("cart");
            }
            var sheet = new Sheet
            {
                Country = cart.Country,
                State = cart.State,
                Shipping = cart.Shipping,
                Payment = cart.Payment
            };
            var items = cart.CartItems.ToList();
            foreach (var item in items)
            {
                sheet.Lines.Add(new Line { Product = item.Product, Quantity = item.Quantity, UnitPrice = item.UnitPrice });
            }

            sheet.Run();

            for (var i = 0; i < items.Count; i++)
            {
                var line = sheet.Lines[i];
                items[i].SubTotal = line.SubTotal;
                items[i].Discount = line.Discount;
                items[i].TaxCost = line.TaxCost;
                items[i].Total = line.Total;
            }
            cart.SubTotal = sheet.SubTotal;
            cart.Discount = sheet.Discount;
            cart.TotalDiscount = sheet.TotalDiscount;
            cart.TotalTaxCost = sheet.TotalTaxCost;
            cart.ShippingCost = sheet.ShippingCost;
            cart.PaymentMethodCost = sheet.PaymentMethodCost;
            cart.Total = sheet.Total;
        }

        /// <summary>
        /// Fills the totals of an order and of each of its items, the same way as for a cart. The
        /// products are found by ProductId, the shipping method by ShippingId and the payment by
        /// PaymentName. TotalWeight is set too.
        /// </summary>
        public static void Calculate(IOrder order)
        {
            if (order == null)
            {
                throw new ArgumentNullException("order");
            }
            var items = (order.OrderItems ?? new List<IOrderItem>()).ToList();
            var productIds = items.Select(i => i.ProductId).Distinct().ToList();
            var products = productIds.Count == 0
                ? new List<IProduct>()
                : ContextContainer.Current.Resolve<IProductRepository>().Products.Where(i => productIds.Contains(i.Id)).ToList();

            var shippingId = order.ShippingId;
            var paymentName = order.PaymentName;
            var sheet = new Sheet
            {
                Country = order.Country,
                State = order.State,
                Shipping = shippingId.HasValue
                    ? ContextContainer.Current.Resolve<IShippingRepository>().Shippings.Where(i => i.Id == shippingId.Value).FirstOrDefault()
                    : null,
                Payment = string.IsNullOrEmpty(paymentName)
                    ? null
                    : ContextContainer.Current.Resolve<IPaymentRepository>().Payments.Where(i => i.MethodName == paymentName).FirstOrDefault()
            };
            foreach (var item in items)
            {
                sheet.Lines.Add(new Line
                {
                    Product = products.FirstOrDefault(i => i.Id == item.ProductId),
                    Quantity = item.Quantity,
                    UnitPrice = item.UnitPrice
                });
            }

            sheet.Run();

            for (var i = 0; i < items.Count; i++)
            {
                var line = sheet.Lines[i];
                items[i].SubTotal = line.SubTotal;
                items[i].Discount = line.Discount;
                items[i].TaxCost = line.TaxCost;
                items[i].Total = line.Total;
            }
            order.SubTotal = sheet.SubTotal;
            order.Discount = sheet.Discount;
            order.TotalDiscount = sheet.TotalDiscount;
            order.TotalTaxCost = sheet.TotalTaxCost;
            order.ShippingCost = sheet.ShippingCost;
            order.PaymentMethodCost = sheet.PaymentMethodCost;
            order.Total = sheet.Total;
            order.TotalWeight = sheet.Weight;
        }

        /// <summary>
        /// The tax percentage for an address: the sub-tax of the address's country (matched by name
        /// or code) and state, else the country's sub-tax without a state, else the tax's own
        /// percentage. No tax means 0.
        /// </summary>
        private static decimal TaxPercent(ITax tax, string country, string state)
        {
            if (tax == null)
            {
                return 0;
            }
            var ofCountry = (tax.SubTaxes ?? new List<ISubTax>())
                .Where(i => i.Country != null && !string.IsNullOrEmpty(country)
                    && (string.Equals(i.Country.CountryName, country, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(i.Country.CountryCode, country, StringComparison.OrdinalIgnoreCase)))
                .ToList();
            var subTax = ofCountry.FirstOrDefault(i => !string.IsNullOrEmpty(i.State) && string.Equals(i.State, state, StringComparison.OrdinalIgnoreCase))
                ?? ofCountry.FirstOrDefault(i => string.IsNullOrEmpty(i.State));
            return subTax != null ? subTax.Percent : tax.Percent;
        }

        private static decimal Money(decimal value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Runs the promotion rules that are enabled and in their date range, by ascending
        /// Priority, each through the IPromotion add-in of its PromotionName. A rule that applied
        /// keeps the rules in its KillRules from running.
        /// </summary>
        private static void Promote(PromotionContext context)
        {
            // The dates are whole days: a rule runs through the whole of its end date.
            var today = DateTime.Today;
            var rules = ContextContainer.Current.Resolve<IPromotionRuleRepository>().PromotionRules
                .Where(i => i.IsEnable
                    && (i.StartDate == null || i.StartDate <= today)
                    && (i.EndDate == null || i.EndDate >= today))
                .OrderBy(i => i.Priority)
                .ToList();
            if (rules.Count == 0)
            {
                return;
            }

            var promotions = ObjectContainer.CreateInstances<IPromotion>().ToList();
            var user = ContextContainer.Current.Resolve<Telnoren.Connect.User>();
            var killed = new HashSet<int>();
            foreach (var rule in rules)
            {
                if (killed.Contains(rule.Id))
                {
                    continue;
                }
                var promotion = promotions.FirstOrDefault(i => i.Name == rule.PromotionName);
                if (promotion == null)
                {
                    continue;
                }
                if (promotion.Execute(rule, user, context) && rule.KillRules != null)
                {
                    foreach (var kill in rule.KillRules)
                    {
                        killed.Add(kill.Id);
                    }
                }
            }
        }

        private class Line
        {
            public IProduct Product;
            public int Quantity;
            public decimal UnitPrice;

            public decimal SubTotal;
            public decimal Discount;
            public decimal TaxCost;
            public decimal Total;
        }

        private class Sheet
        {
            public readonly List<Line> Lines = new List<Line>();
            public string Country;
            public string State;
            public IShipping Shipping;
            public IPayment Payment;

            public decimal SubTotal;
            public decimal Discount;
            public decimal TotalDiscount;
            public decimal TotalTaxCost;
            public decimal Weight;
            public decimal ShippingCost;
            public decimal PaymentMethodCost;
            public decimal Total;

            public void Run()
            {
                foreach (var line in Lines)
                {
                    line.SubTotal = Money(line.UnitPrice * line.Quantity);
                }
                SubTotal = Lines.Sum(i => i.SubTotal);

                // The promotions see the goods lines and total; what they take off a line's
                // SubTotal is that line's discount, the rest of their discount is the order's.
                var context = new PromotionContext { Total = SubTotal, Discount = 0 };
                foreach (var line in Lines)
                {
                    context.Items.Add(new PromotionItem { Product = line.Product, SubTotal = line.SubTotal });
                }
                if (Lines.Count > 0)
                {
                    Promote(context);
                }
                for (var i = 0; i < Lines.Count; i++)
                {
                    Lines[i].Discount = Money(Lines[i].SubTotal - context.Items[i].SubTotal);
                }
                Discount = Money(context.Discount - (SubTotal - context.Items.Sum(i => i.SubTotal)));
                TotalDiscount = Lines.Sum(i => i.Discount) + Discount;

                foreach (var line in Lines)
                {
                    var taxable = Math.Max(0, line.SubTotal - line.Discount);
                    var percent = TaxPercent(line.Product == null ? null : line.Product.Tax, Country, State);
                    line.TaxCost = Money(taxable * percent / 100);
                    line.Total = line.SubTotal - line.Discount + line.TaxCost;
                }
                TotalTaxCost = Lines.Sum(i => i.TaxCost);

                // Nothing to send or pay for means no shipping cost or surcharge either.
                Weight = Lines.Sum(i => (i.Product == null ? 0 : i.Product.Weight ?? 0) * i.Quantity);
                ShippingCost = Lines.Count == 0 ? 0 : Shipping.RateCost(Weight);

                var payable = SubTotal - TotalDiscount + TotalTaxCost + ShippingCost;
                PaymentMethodCost = Payment == null || Lines.Count == 0
                    ? 0
                    : Money((Payment.AmountChange ?? 0) + payable * (Payment.PercentChange ?? 0) / 100);

                Total = payable + PaymentMethodCost;
            }
        }
    }
}
