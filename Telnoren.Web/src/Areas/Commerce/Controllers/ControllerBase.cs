using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;
using Telnoren;
using Telnoren.Domain;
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
            var routeValues = ControllerContext.RequestContext.AllRouteValues();
            // Add throws if a value named Area is already present among the route values.
            routeValues.Add("Area", "Commerce");
            return RedirectToAction("Index", routeValues);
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

        /// <summary>
        /// Saves through the repository in a transaction, then answers done(); the model state's
        /// errors, or the error of the save, are answered as JSON instead.
        /// </summary>
        protected ActionResult Save<TRepository>(Action<TRepository> save, Func<ActionResult> done)
        {
            if (!ModelState.IsValid)
            {
                return Json(new { errors = ModelState.GetErrorMessages() });
            }
            try
            {
                using (var context = ObjectContainer.CreateInstance<TransactionContext>())
                {
                    save(ContextContainer.Current.Resolve<TRepository>());
                    context.Commit();
                }
            }
            catch (Exception ex)
            {
                return Json(new { errors = ex.Message });
            }
            return done();
        }

        /// <summary>
        /// New entities that carry only the posted ids (e.g. the categories of a product).
        /// </summary>
        protected static List<T> WithIds<T>(int[] ids, Action<T, int> setId)
        {
            return (ids ?? new int[0]).Select(id =>
            {
                var item = ObjectContainer.CreateInstance<T>();
                setId(item, id);
                return item;
            }).ToList();
        }
          
    }
}
