/*
 * A shipping rule holding a cost for a From to To decimal range.
 */
namespace Telnoren.Commerce
{
    public interface IShippingCostRule
    {
        int Id { get; set; }
        decimal From { get; set; }
        decimal To { get; set; }
        decimal Cost { get; set; }
    }
}
