// Namespaces that files of this part import without using a type of them; declared here so that
// those using directives compile.
namespace Telnoren.Commerce.Brands { }
namespace Telnoren.Commerce.Orders { }
namespace Telnoren.Commerce.Customers { }
namespace Telnoren.Commerce.Categories { }
namespace Telnoren.Commerce.Products { }
namespace Telnoren.Commerce.Conditions { }
namespace Telnoren.Commerce.Metadata { }
namespace Telnoren.Commerce.Collections { }
namespace Telnoren.Connect.Events { }
namespace Telnoren.Connect.Contracts { }
