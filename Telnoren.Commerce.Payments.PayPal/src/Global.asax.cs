/*
 * Application class whose route registration and Application_Start are both empty, so it adds no
 * routes.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Telnoren.Commerce.Payments.PayPal
{
    public class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            
        }

        protected void Application_Start()
        {
        }
    }
}
