/*
 * Holds the API credentials that TryToPay copies from Settings before it builds the
 * AdaptivePayment client.
 */
namespace Telnoren.Commerce.Payments.PayPal {
  public class Authentication {
    public string X_PAYPAL_SECURITY_USERID { get; set; }

    public string X_PAYPAL_SECURITY_PASSWORD { get; set; }

    public string X_PAYPAL_SECURITY_SIGNATURE { get; set; }

    public string X_PAYPAL_SECURITY_SUBJECT { get; set; }
  }
}
