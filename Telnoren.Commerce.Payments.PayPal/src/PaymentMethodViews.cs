/*
 * Meets IPaymentMethodViews by redirecting to the CheckLogs and Settings actions of the Paypal
 * controller, so the host's payment pages reach this module's admin views.
 */
using Telnoren.Commerce.AddIn;
using Telnoren.Commerce.Contexts;
using Telnoren.Commerce.Payments.PayPal.Controllers;
using System.Web.Mvc;
using Telnoren.Commerce.Payments.PayPal.Models;

namespace Telnoren.Commerce.Payments.PayPal
{
    public class PaymentMethodViews : Controller, IPaymentMethodViews
    {
        /// <summary>
        ///  发送 View,让用户可以看到此传入订单的日志
        /// </summary>
        public System.Web.Mvc.RedirectToRouteResult CheckLog(Telnoren.Commerce.IOrder order)
        {
            // Passes the order's Id as id, so CheckLogs lists only that order's records.
            return RedirectToAction("CheckLogs", "Paypal", new { id = order.Id });
        }

        /// <summary>
        /// 发送View,让用户可以看到所有的订单的日志
        /// </summary>
        public System.Web.Mvc.RedirectToRouteResult CheckLogs()
        {
            // No id is passed, so CheckLogs lists the records of all orders.
            return RedirectToAction("CheckLogs", "Paypal");
        }

        /// <summary>
        /// 显示设置
        /// </summary>
        public System.Web.Mvc.RedirectToRouteResult Settings()
        {
            return RedirectToAction("Settings", "Paypal");
        }
    }
}
