using Telnoren.Commerce;
using Telnoren.Commerce.Contexts.Carts.Calculation;
using Telnoren.Commerce.Repositories;
using Telnoren.Domain;
using Telnoren.IoC;

namespace Telnoren.Commerce
{
    public partial class ServiceHost : IEditor, IVistor
    {
    }
}
