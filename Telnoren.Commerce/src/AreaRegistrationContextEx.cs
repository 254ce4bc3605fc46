/*
 * Registers an area route through the MVC area context and stores the given menu string in the
 * route's data tokens under the key "menu", where code that reads a matched route can find it.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace Telnoren.Commerce
{
    public static class AreaRegistrationContextEx
    {
        public static Route MapRouteEx(this AreaRegistrationContext context, string name, string url, object defaults, string menu)
        {
            var route = context.MapRoute(name, url, defaults);
            route.DataTokens["menu"] = menu;
            return route;
        }


        /// <summary>
        /// Same as the overload above, but it also passes validations to MapRoute, which uses them
        /// as route constraints.
        /// </summary>
        public static Route MapRouteEx(this AreaRegistrationContext context, string name, string url, object defaults, object validations, string menu)
        {
            var route = context.MapRoute(name, url, defaults, validations);
            route.DataTokens["menu"] = menu;
            return route;
        }
    }
}
