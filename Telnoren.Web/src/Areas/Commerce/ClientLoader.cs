/*
 * Registers the commerce area's script loader for the script folder set in the commerce
 * configuration, and returns the resulting ScriptLoader to the caller.
 */
using System.Web;
using Telnoren.Commerce;
using System.Web.Mvc;
using System.Web.Routing;
using Telnoren.Web.Mvc;
using Telnoren.Commerce.WebJob;
using Telnoren.Commerce.Utility.ShippingTypeProvider;
using Telnoren.Web.Commerce;

namespace Telnoren.Web.Areas.Commerce
{
    public class ClientLoader
    {
        public static Telnoren.Web.Mvc.ScriptLoader RegisterInstance()
        {
            return ScriptLoader.RegisterInstance(Telnoren.Commerce.Configuration.ScriptFolder);
        }
    }
}
