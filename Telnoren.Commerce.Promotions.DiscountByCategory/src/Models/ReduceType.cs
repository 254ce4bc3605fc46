namespace Telnoren.Commerce.Promotions.DiscountByCategory.Models
{
    /// <summary>
    /// These values are stored as plain ints in ReduceType, so they must not be renumbered.
    /// </summary>
    public enum ReduceType
    {
        ByFee = 1,
        ByPercent = 2
    }
}
