using Telnoren.Commerce.Payments.PayPal.Models;
using System;
using System.Web;
using System.Web.Mvc;

namespace Telnoren.Commerce.Payments.PayPal.Controllers
{
    [Authorize(Roles = "Administrator")]
    public class PayPalController : Controller
    {
        #region Wizard
        public ActionResult Complete(int id)
        {
            return View();
        }

        [HttpGet]
        public ActionResult APIError(string ErrorCode, string Desc,string Desc2)
        {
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

        [HttpPost]
        public ActionResult Settings(Settings settings, string next)
        {
            settings.APIPassword = "APIPassword";
            settings.APIUsername = "APIUsername";
            settings.APISignature = "APISignature";
            Services.Update(settings);
            string url = string.Empty;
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

    }
}
