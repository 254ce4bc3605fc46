/*
 * Gives each derived service its own new ServiceHost, created before the derived constructor's
 * body runs.
 */
namespace Telnoren.Commerce.Services
{
    public abstract class ServiceBase
    {
        public ServiceBase()
        {
            this.Actor = new ServiceHost();
        }
        protected ServiceHost Actor { get; set; }
    }
}
