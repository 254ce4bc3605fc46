namespace Telnoren.Commerce.Payments.PayPal {
  /// <summary>
  /// The values of the "status" field of an Adaptive Payments IPN, parsed case-insensitively.
  /// </summary>
  public enum PaymentStatus {
    CREATED,
    COMPLETED,
    INCOMPLETE,
    ERROR,
    REVERSALERROR,
    PROCESSING,
    PENDING,
    EXPIRED,
    PROCESSED,
    FAILED,
    INVALID
  }
}
