using System;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A sale item's value for one variation, e.g. Size = M.
    /// </summary>
    public interface IProductVariation
    {
        int Id { get; set; }
        IVariation Variation { get; set; }
        string Value { get; set; }
        decimal? NumberValue { get; set; }
        DateTime? DateTimeValue { get; set; }
    }
}
