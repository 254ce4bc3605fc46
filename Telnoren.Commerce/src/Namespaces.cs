// Namespaces that files of this part import without using a type of them; declared here so that
// those using directives compile.
namespace Telnoren.Commerce.API { }
namespace Telnoren.Commerce.Brands { }
namespace Telnoren.Commerce.ProductTypes { }
namespace Telnoren.Commerce.Orders { }
namespace Telnoren.Commerce.Categories { }
namespace Telnoren.Commerce.Shippings { }
