using System.Collections.Generic;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A shipping method, priced by weight bands (ShippingCostRules).
    /// </summary>
    public interface IShipping
    {
        int Id { get; set; }
        string Name { get; set; }
        List<IShippingCostRule> ShippingCostRules { get; set; }
    }
}
