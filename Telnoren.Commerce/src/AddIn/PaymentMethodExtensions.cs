/*
 * Renders a payment method's input form into an HTML string that a view can embed. A method that
 * is not an IDirectPaymentMethod yields an empty string. A direct method gets a Web Forms view
 * rendered under a new controller context, built on the caller's request and its FormController,
 * with FormModel as the model and the caller's TempData.
 */
using System.Text;
using System.Web.Mvc;
using System.IO;

namespace Telnoren.Commerce.AddIn {
    public static class PaymentMethodExtensions {

        public static MvcHtmlString RenderPayment(this ViewContext viewContext, IPaymentMethod method) {
            var directMethod = method as IDirectPaymentMethod;
            if (directMethod == null) {
                return MvcHtmlString.Empty;
            }
            var controllerContext = new ControllerContext(viewContext.RequestContext, directMethod.FormController);
            // For a method named "Card" with FormViewName "Form.aspx", the path is
            // "/Payments/Card/Form.aspx".
            var viewPath = "/Payments/" + method.Name + "/" + directMethod.FormViewName;
            var view = new WebFormView(controllerContext, viewPath);
            StringBuilder output = new StringBuilder();
            using (var writer = new StringWriter(output)) {
                view.Render(new ViewContext(controllerContext
                                            , view
                                            , new ViewDataDictionary(directMethod.FormModel)
                                            , viewContext.TempData
                                            , writer), writer);
                return MvcHtmlString.Create(output.ToString());
            }
        }

    }
}
