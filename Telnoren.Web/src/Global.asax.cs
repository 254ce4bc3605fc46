using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Telnoren.Commerce;
using Telnoren.IoC;
using Telnoren.Web.Areas.Commerce;
using Telnoren.Web.Areas.Commerce.Binders;

namespace Telnoren.Web
{
    /// <summary>
    /// The web shop application (Global.asax). Parts are found by MEF over the site's bin folder;
    /// Telnoren.IoC.ContextContainer keeps one scope per request, ended at EndRequest.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        private static readonly string[] SiteNamespaces = { "Telnoren.Web.Controllers" };

        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
            filters.Add(new AnonymousToExpandoFilter());
        }

        /// <summary>
        /// The plug-ins' areas (MEF exports of AreaRegistration, all in the area "Commerce") come
        /// first, so that their routes are matched before the generic routes of the Commerce area.
        /// </summary>
        public static void RegisterAreas(RouteCollection routes)
        {
            foreach (var registration in ObjectContainer.CreateInstances<AreaRegistration>())
            {
                RegisterArea(registration, routes);
            }
            RegisterArea(new CommerceAreaRegistration(), routes);
        }

        private static void RegisterArea(AreaRegistration registration, RouteCollection routes)
        {
            var context = new AreaRegistrationContext(registration.AreaName, routes);
            context.Namespaces.Add(registration.GetType().Namespace + ".*");
            registration.RegisterArea(context);
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            MapSiteRoute(routes, "web_account_order_thankyou", "account/thankyou",
                new { controller = "Account", action = "Thankyou" });
            // A product page opened from an order, where the customer may review the product.
            MapSiteRoute(routes, "web_product_order", "product/view/{id}/{orderid}",
                new { controller = "Product", action = "View" });
            MapSiteRoute(routes, "Default", "{controller}/{action}/{id}",
                new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        private static void MapSiteRoute(RouteCollection routes, string name, string url, object defaults)
        {
            var route = routes.MapRoute(name, url, defaults, SiteNamespaces);
            route.DataTokens["UseNamespaceFallback"] = false;
        }

        public static void RegisterModelBinders(ModelBinderDictionary binders)
        {
            binders.DefaultBinder = new EntityBinder();
            binders.Add(typeof(IBrand), new BrandBinder());
            binders.Add(typeof(ICustomer), new CustomerBinder());
            binders.Add(typeof(IProduct), new ProductBinder());
            binders.Add(typeof(IShipping), new ShippingBinder());
        }

        protected void Application_Start()
        {
            RegisterAreas(RouteTable.Routes);
            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
            RegisterModelBinders(ModelBinders.Binders);
        }

        /// <summary>
        /// Prices and dates are formatted in the shop setting's culture (ThreadCulture, e.g. "en").
        /// </summary>
        protected void Application_BeginRequest()
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture =
                CultureInfo.CreateSpecificCulture(Telnoren.Commerce.Contexts.ShopSettings.VistorBehavior.GetShopSettings(new Vistor()).ThreadCulture);
        }

        protected void Application_EndRequest()
        {
            ContextContainer.Current.Dispose();
        }
    }
}
