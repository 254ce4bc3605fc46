/*
 * Serves the administrator pages of the PayPal payment module: an API error page, a completion
 * page, loading and saving the settings, and a list of stored order-token records. Settings come
 * from Services.FindSettings and are saved with Services.Update, and the records are read through
 * Services.Current.DataContext.
 */
using Telnoren.Commerce.Payments.PayPal.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Telnoren.Commerce.Payments.PayPal.Controllers
{
    /// <summary>
    /// Placed on the class, so every action here requires the Administrator role.
    /// </summary>
    [Authorize(Roles = "Administrator")]
    public class PayPalController : Controller
    {
        #region Wizard
        /// <summary>
        /// The id argument is not used, and the view gets no model.
        /// </summary>
        public ActionResult Complete(int id)
        {
            return View();
        }

        [HttpGet]
        public ActionResult APIError(string ErrorCode, string Desc,string Desc2)
        {
            // Null and empty values are both stored as null, so the view has only one "no value"
            // case to handle.
            if (string.IsNullOrEmpty(ErrorCode))
                TempData["ErrorCode"] = null;
            else
                TempData["ErrorCode"] = ErrorCode;
            if (string.IsNullOrEmpty(Desc))
                TempData["Desc"] = null;
            else
                TempData["Desc"] = Desc;

            if (string.IsNullOrEmpty(Desc2))
                TempData["Desc2"] = null;
            else
                TempData["Desc2"] = Desc2;

            return View();
        }

        #endregion

        #region Settings
        public ActionResult Settings()
        {
            Settings s = Services.FindSettings();
            return View(s);
        }

        /// <summary>
        /// Saves first, then returns the next URL as JSON instead of redirecting.
        /// </summary>
        [HttpPost]
        public ActionResult Settings(Settings settings, string next)
        {
            Services.Update(settings);
            string url = string.Empty;
            // The comparison is case-sensitive: only "prev" goes back to the Payment edit page for
            // "Paypal", and any other value, null included, goes to the Payment index.
            if (next == "prev")
            {
                url = Url.Action("Edit", "Payment", new { name = "Paypal" });
            }
            else
            {
                url = Url.Action("Index", "Payment");
            }
            return Json(new { Url = url });
        }
        #endregion

        #region Logs
        /// <summary>
        /// The Pay exchanges kept for one order (id), or for all orders, newest first.
        /// </summary>
        public ActionResult CheckLogs(int? id)
        {
            IQueryable<Payment_Paypal_OrderToken> tokens = Services.Current.DataContext.Payment_Paypal_OrderTokens;
            // With no id, the records for every order are listed.
            if (id.HasValue)
            {
                tokens = tokens.Where(t => t.OrderID == id.Value);
            }
            // ToList runs the query here, so the view gets rows already sorted with the newest
            // CreateTime first.
            return View(tokens.OrderByDescending(t => t.CreateTime).ToList());
        }
        #endregion

    }
}
