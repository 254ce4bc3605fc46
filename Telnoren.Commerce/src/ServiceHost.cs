using Telnoren.Commerce;
using Telnoren.Domain;
using Telnoren.IoC;

namespace Telnoren.Commerce
{
    public partial class ServiceHost : IEditor, IVistor
    {
    }
}
