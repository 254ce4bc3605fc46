namespace Telnoren.Commerce.Payments.PayPal {
  /// <summary>
  /// The data format the shop uses with PayPal's Adaptive Payments API, sent by name in the
  /// X-PAYPAL-REQUEST-DATA-FORMAT and X-PAYPAL-RESPONSE-DATA-FORMAT headers.
  /// </summary>
  public enum PayloadDataFormat {
    NV
  }
}
