using System;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;
using Telnoren;
using Telnoren.IoC;
using Telnoren.Globalization;
using Telnoren.Web.Mvc;
using Telnoren.Web.Url;
using Telnoren.Connect;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    [Authorize(Roles = "Administrator")]
    public class ControllerBase : Controller
    {
        /// <summary>
        /// Redirects to Index in the Commerce area while keeping every route value of the current
        /// request, so paging and other values carry over.
        /// </summary>
        protected virtual ActionResult RedirectToIndex()
        {
            var rvd = ControllerContext.RequestContext.AllRouteValues();
            // Add throws if a value named Area is already present among the route values.
            rvd.Add("Area", "Commerce");
            return RedirectToAction("Index", rvd);
        }

        /// <summary>
        /// Views are found by the controller and action names of the url, which the menu writes in
        /// lower case ("/commerce/settings/index"); file names differ by case on Linux, so the
        /// names are set as the classes and methods have them.
        /// </summary>
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            RouteData.Values["controller"] = filterContext.ActionDescriptor.ControllerDescriptor.ControllerName;
            var action = filterContext.ActionDescriptor as ReflectedActionDescriptor;
            RouteData.Values["action"] = action != null ? action.MethodInfo.Name : filterContext.ActionDescriptor.ActionName;
            base.OnActionExecuting(filterContext);
        }
          
    }
}
