/*
 * Signs users in and out with forms authentication. The POST LogOn checks the credentials and
 * requires a commerce customer for the user. On success it sets the auth cookie and redirects; on
 * failure it shows the form again with a localized error. LogOff clears the cookie and redirects
 * to the home page.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Web.Mvc;
using Telnoren;
using Telnoren.Globalization;
using Telnoren.Commerce;
using Telnoren.Commerce.Services;
using System.Web;

namespace Telnoren.Web.Controllers
{
    public class StatusController : ControllerBase
    {
        public ActionResult LogOn()
        {
            BindViewData();
            return View();
        }
        [HttpPost]
        public ActionResult LogOn(LogOnModel model, string returnUrl)
        {
            var user = Telnoren.Connect.UserServices.ValidateUser(model.UserName, model.Password);
            // A user with valid credentials but no customer record is rejected with the same
            // message as a wrong password.
            if (user == null || Telnoren.Commerce.UserAction.GetCustomer(user) == null)
            {
                BindViewData();
                ViewData["Message"] = LocalizeExtension.Localize("The user name or password provided is incorrect.", "");
            }
            else
            {
                // Passing false makes the cookie last only for the browser session.
                System.Web.Security.FormsAuthentication.SetAuthCookie(model.UserName, false);
                // Only local URLs are followed, so a null, empty or external returnUrl goes to the
                // home page instead.
                if (Url.IsLocalUrl(returnUrl))
                {
                    return Redirect(returnUrl);
                }
                else
                {

                    return RedirectToAction("Index", "Home", new { area = "" });
                }
            }
            // Reached only when sign-in fails; the posted model is passed back to the view.
            return View(model);
        }
        public ActionResult LogOff()
        {
            System.Web.Security.FormsAuthentication.SignOut();
            string url = Url.Action<HomeController>(i => i.Index());
            return Redirect(url);
        }
    }
}
