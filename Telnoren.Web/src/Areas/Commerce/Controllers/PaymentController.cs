/*
 * Lets a manager list, set up and configure payment methods. Index shows the stored payments
 * ordered by method name. Opening Edit for a method with no stored payment first posts a disabled,
 * redirecting record for it. The posted Edit saves changes and then goes on to Settings or back to
 * Index. Settings passes control to the method's own settings view, and Sync refreshes the
 * payments through the commerce service host.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Web.Mvc;
using Telnoren.Web.Mvc.Paging;
using Telnoren.Commerce.Services.Results;
using Telnoren.Commerce.Forms;
using Telnoren.Commerce.Contexts;
using Payments = Telnoren.Commerce.Contexts.Payments;
using Telnoren.Commerce.AddIn;
using Telnoren.IoC;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    public class PaymentController : ManagementController
    {
        public ActionResult Index()
        {
            var payments = Payments.VistorBehavior.QueryPayments(Actor).OrderBy(i => i.MethodName).AsEnumerable();

            // The view gets the URL of the Sync action to link to.
            ViewData["sync_action"] = Url.Action<PaymentController>(i => i.Sync());

            return View("Index", payments);
        }

        public ActionResult Edit(string name)
        {
            var payment = Payments.VistorBehavior.QueryPayments(Actor).FirstOrDefault(i => i.MethodName == name);

            if (payment == null)
            {
                // The registered IPaymentMethod with this name supplies the headline. The new
                // record is posted before the view is shown, so a later save can Put over it.
                var method = ObjectContainer.CreateInstances<IPaymentMethod>().FirstOrDefault(i => i.Name == name);
                payment = ObjectContainer.CreateInstance<IPayment>();
                payment.MethodName = name;
                payment.HeadLine = method.HeadLine;
                payment.IsEnable = false;
                payment.IsRedirect = true;
                Payments.EditorBehavior.Post(Actor, payment);
            }

            ViewData["IsDirectPaymentMethod"] = IPaymentAction.FindMethod(payment) is IDirectPaymentMethod;

            return View(payment);
        }

        [HttpPost]
        public ActionResult Edit(IPayment payment, string next)
        {
            if (ModelState.IsValid)
            {
                IPaymentAction.CheckMethod(payment);
                Payments.EditorBehavior.Put(Actor, payment);

                // The value "next-action" goes on to Settings; any other value, including null,
                // returns to Index.
                if (next == "next-action")
                {
                    return Redirect(Url.Action<PaymentController>(i => i.Settings(payment.MethodName)));
                }
                else
                {
                    return Redirect(Url.Action<PaymentController>(i => i.Index()));
                }
            }
            else
            {
                // A model that is not valid gets JSON error messages rather than a view.
                return Json(new
                {
                    failed = new
                    {
                        errors = ModelState.GetErrorMessages()
                    }
                });
            }
        }

        public ActionResult Settings(string name)
        {
            // Names are matched regardless of case here, unlike in Edit, which compares them
            // exactly.
            var payment = Payments.VistorBehavior.QueryPayments(Actor).Where(i => i.MethodName.ToLower() == name.ToLower()).FirstOrDefault();

            var method = IPaymentAction.FindMethod(payment);

            return method.Views.Settings();
        }

        public ActionResult Sync()
        {
            var host = new Telnoren.Commerce.ServiceHost();
            host.SyncPayments();

            return RedirectToAction("Index");
        }

    }
}
