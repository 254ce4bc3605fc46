using System.Web.Mvc;

namespace Telnoren.Web.Areas.Commerce
{
    /// <summary>
    /// The admin area "Commerce" (registered by MvcApplication after the plug-ins' areas).
    /// </summary>
    public class CommerceAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "Commerce"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute("Commerce_default", "commerce/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional });
        }
    }
}
