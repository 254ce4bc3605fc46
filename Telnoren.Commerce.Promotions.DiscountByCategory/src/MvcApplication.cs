/*
 * Startup for this application: Application_Start registers every area, which picks up
 * DiscountRegistration, while RegisterRoutes adds no routes.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Telnoren.Commerce.Promotions.DiscountByCategory
{
    public class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
        }

        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
        }
    }
}
