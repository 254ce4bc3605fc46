// Namespaces that files of this part import without using a type of them; declared here so that
// those using directives compile.
namespace Telnoren.Commerce.Forms { }
namespace Telnoren.Commerce.WebJob { }
namespace Telnoren.Commerce.Utility.ShippingTypeProvider { }
namespace Telnoren.Commerce.CustomFields.Client { }
namespace Telnoren.Commerce.Services.Results { }
namespace Telnoren.Web.Commerce { }
namespace Telnoren.Web.Utilities { }
namespace Telnoren.SeoSchema { }
