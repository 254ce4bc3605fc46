/*
 * Exposes PayPal as an IPaymentMethod through MEF. TryToPay loads the stored settings and builds
 * credentials from them, then hands the order total, order ID and currency to AdaptivePayment.Pay
 * with name-value request and response formats.
 */
using Telnoren.Commerce.AddIn;
using Telnoren.Commerce.Payments.PayPal.Models;
using System.ComponentModel.Composition;
using System.Web.Mvc;

namespace Telnoren.Commerce.Payments.PayPal {
  [Export(typeof(IPaymentMethod))]
  public class PaymentMethod : IPaymentMethod {
    private IPaymentMethodViews _Views;
    /// <summary>
    /// Passed unchanged as the last Pay argument, so it is null unless a caller sets it before
    /// TryToPay.
    /// </summary>
    public string ThankYouPageUrl { get; set; }

    public string Name {
      get { return "Paypal"; }
    }

    public string HeadLine {
      get { return "Paypal"; }
    }

    public IPaymentMethodViews Views {
      get {
        // Views are created on first access and the same instance is returned afterwards.
        if (this._Views == null) {
          this._Views = new PaymentMethodViews();
        }

        return _Views;
      }
    }

    public void TryToPay(IOrder order, string currencyCode) {
      Settings config = Services.FindSettings();
      // Only the user ID, password and signature are filled, and X_PAYPAL_SECURITY_SUBJECT stays
      // null.
      Authentication authentication = new Authentication() {
        X_PAYPAL_SECURITY_USERID = config.APIUsername,
        X_PAYPAL_SECURITY_PASSWORD = config.APIPassword,
        X_PAYPAL_SECURITY_SIGNATURE = config.APISignature
      };

      AdaptivePayment client = new AdaptivePayment(authentication);
      client.Pay(new Payload { X_PAYPAL_REQUEST_DATA_FORMAT = PayloadDataFormat.NV,
        X_PAYPAL_RESPONSE_DATA_FORMAT = PayloadDataFormat.NV },
        new ClientIndentification(),
        config.GoLive, config.MerchantAccount, order.Total, currencyCode, order.Id, this.ThankYouPageUrl);
    }
  }
}
