using System.Collections.Generic;
using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A kind of product, with the custom fields and variations its products carry.
    /// </summary>
    public interface IProductType
    {
        int Id { get; set; }
        string Name { get; set; }
        string SkuAlias { get; set; }
        bool IsEnable { get; set; }
        bool HasSummary { get; set; }
        bool HasDescription { get; set; }
        bool HasPackageSize { get; set; }
        bool HasWeight { get; set; }
        IQueryable<IProduct> Products { get; }
        List<ICustomField> CustomFields { get; set; }
        List<IVariation> Variations { get; set; }
    }
}
