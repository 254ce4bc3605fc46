/*
 * Picks the shipping cost for a weight from the first rule whose inclusive From–To range holds it;
 * a null shipping or no matching rule gives 0.
 */
using System.Linq;
using Telnoren.Domain;
using Telnoren.IoC;


namespace Telnoren.Commerce {
    public static class ShippingCommand {

        public static decimal RateCost(this IShipping shipping, decimal weight) {

            if (shipping == null) {
                return 0;
            }

            return shipping.ShippingCostRules.Where(i => i.From <= weight && weight <= i.To)
                .Select(i => i.Cost)
                .FirstOrDefault();
        }
    }
}
