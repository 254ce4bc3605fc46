using System;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A product's value for one custom field. Number and date values are also kept typed.
    /// </summary>
    public interface IProductCustomField
    {
        int Id { get; set; }
        IProduct Product { get; set; }
        ICustomField CustomField { get; set; }
        string Value { get; set; }
        decimal? NumberValue { get; set; }
        DateTime? DateTimeValue { get; set; }
    }
}
