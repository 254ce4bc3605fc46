using System.Collections.Generic;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce
{
    /// <summary>
    /// What custom fields and variations share: a named, typed value entered through a web control
    /// and checked by validation rules.
    /// </summary>
    public interface IProductAttribute
    {
        int Id { get; set; }
        string Name { get; set; }
        int Sequence { get; set; }
        DataFormat DataFormat { get; set; }
        List<string> Selections { get; set; }
        string DefaultValues { get; set; }
        IWebControl WebControl { get; set; }
        List<IValidationRule> ValidationRules { get; set; }
        IProductType ProductType { get; set; }
    }
}
