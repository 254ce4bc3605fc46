/*
 * MVC application start-up, which registers all areas, the exported cashback area among them, and
 * then the default controller/action/id route.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Telnoren.Commerce.Promotions.Cashback
{
    public class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new { controller = "Home", action = "Index", id = UrlParameter.Optional } // Parameter defaults
            );

        }

		protected void Application_Start()
        {
            // Areas are registered first so that their more specific routes are matched before the
            // catch-all Default route.
            AreaRegistration.RegisterAllAreas();
            RegisterRoutes(RouteTable.Routes);
        }

	}
}
