/*
 * Contracts for a pluggable payment method: a named method that tries to pay an order in a given
 * currency code, plus MVC redirect results leading to one order's check log, all check logs and
 * its settings page.
 */
using Telnoren.Commerce.API;
using System.Web.Mvc;

namespace Telnoren.Commerce.AddIn
{
    public interface IPaymentMethod
    {
        string Name { get; }
        string HeadLine { get; }
        IPaymentMethodViews Views { get; }
        string ThankYouPageUrl { get; set; }

        void TryToPay(IOrder order, string currencyCode);
    }

    public interface IPaymentMethodViews
    {
        RedirectToRouteResult CheckLog(IOrder order);
        RedirectToRouteResult CheckLogs();
        RedirectToRouteResult Settings();
    }
}
