namespace Telnoren.Commerce.Promotions.DiscountByCategory.Models
{
    /// <summary>
    /// These values are stored as plain ints in ReduceType, and the code compares against 1 and 2
    /// directly, so they must not be renumbered.
    /// </summary>
    public enum ReduceType
    {
        ByFee = 1,
        ByPercent = 2
    }
}
