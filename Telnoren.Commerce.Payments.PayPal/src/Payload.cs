/*
 * Pairs the request and response data formats passed to AdaptivePayment.Pay.
 */
namespace Telnoren.Commerce.Payments.PayPal {
  public class Payload {
    public PayloadDataFormat X_PAYPAL_REQUEST_DATA_FORMAT { get; set; }

    public PayloadDataFormat X_PAYPAL_RESPONSE_DATA_FORMAT { get; set; }
  }
}
