/*
 * Payment method with its own MVC form view, controller and model; TryToPay receives the order
 * together with the submitted form object.
 */
using Telnoren.Commerce.API;
using System.Web.Mvc;

namespace Telnoren.Commerce.AddIn
{
    public interface IDirectPaymentMethod
    {
        string FormViewName { get; }
        Controller FormController { get; }
        object FormModel { get; }
        void TryToPay(IOrder order, object form);
    }
}
