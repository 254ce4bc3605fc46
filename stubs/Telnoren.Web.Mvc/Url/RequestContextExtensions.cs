// Stands in for the maker's Telnoren.Web.Url request helpers.
using System.Web.Routing;

namespace Telnoren.Web.Url
{
    public static class RequestContextExtensions
    {
        /// <summary>
        /// A copy of the route values of the request plus its query string values (a route value
        /// wins over a query value of the same name), without "area".
        /// </summary>
        public static RouteValueDictionary AllRouteValues(this RequestContext context)
        {
            var values = new RouteValueDictionary(context.RouteData.Values);
            var query = context.HttpContext.Request.QueryString;
            foreach (string key in query.AllKeys)
            {
                if (key != null && !values.ContainsKey(key))
                    values[key] = query[key];
            }
            values.Remove("area");
            return values;
        }
    }
}
