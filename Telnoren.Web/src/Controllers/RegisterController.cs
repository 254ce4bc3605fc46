/*
 * Handles account sign-up. A GET shows the form. A valid POST builds a User from the model,
 * converts it to a customer through UserAction.ToCustomer, signs the user in and redirects to the
 * completion page. If anything fails, the form is shown again with the values that were entered.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Telnoren.Commerce;
using Telnoren.Connect;
using Telnoren.Web.Utilities;
using System.Web.Routing;

namespace Telnoren.Web.Controllers
{
    public class RegisterController : ControllerBase
    {
        // GET: /Register/    
        public ActionResult Index()
        {
            BindViewData();
            return View();
        }

        // POST: /Register/        
        [HttpPost]
        public ActionResult Index(RegisterModel model)
        {
            if (ModelState.IsValid)
            {
                User user = new User();
                user.Name = model.UserName;
                user.Email = model.Email;
                user.Membership = new Telnoren.Connect.Membership()
                {
                    Password = model.Password
                };

                try
                {
                    // The auth cookie is set only after ToCustomer returns. If it throws, the user
                    // stays signed out and the exception message is added to ModelState for the
                    // form.
                    UserAction.ToCustomer(user, model.Password);

                    // Passing false makes this a session cookie rather than a persistent one.
                    FormsAuthentication.SetAuthCookie(user.Name, false);

                    return RedirectToAction("Complete");
                }
                catch (Exception e)
                {
                    ModelState.AddModelError("Exception", e.Message);
                }
            }

            // Reached both for an invalid model and after a failed registration, so view data is
            // bound again before the form is redisplayed.
            BindViewData();
            return View(model);
        }

        // GET: /Register/Complete
        public ActionResult Complete()
        {
            BindViewData();
            return View();
        }
    }
}
