// Namespaces that files of this part import without using a type of them; declared here so that
// those using directives compile.
namespace Telnoren.Commerce.Data { }
namespace Telnoren.Commerce.Common { }
