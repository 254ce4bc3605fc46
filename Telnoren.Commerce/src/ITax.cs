/*
 * A named tax with a base percent and a list of sub-taxes.
 */
using System.Collections.Generic;

namespace Telnoren.Commerce
{
    public interface ITax
    {
        int Id { get; set; }
        string Name { get; set; }
        decimal Percent { get; set; }
        List<ISubTax> SubTaxes { get; set; }
    }
}
