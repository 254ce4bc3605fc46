using System.Linq;

namespace Telnoren.Commerce.Payments.PayPal {
  /// <summary>
  /// This object is used to identifiying client application
  /// </summary>
  public class ClientIndentification {
    /// <summary>
    /// Every instance starts with the configured ID (appSetting PayPal.ApplicationId). TryToPay
    /// passes a new instance each time, so this is the ID every Pay call sends.
    /// </summary>
    public ClientIndentification() {
      this.X_PAYPAL_APPLICATION_ID = PayPalEndpoints.ApplicationId;
    }

    /// <summary>
    /// Identifies the device or application originating the request.
    /// </summary>
    public string X_PAYPAL_APPLICATION_ID { get; set; }

    /// <summary>
    /// TryToPay never sets this, so it stays null.
    /// </summary>
    public string X_PAYPAL_DEVICE_ID { get; set;}

    /// <summary>
    /// IP address of the device from which the payment call was made.
    /// </summary>
    public string X_PAYPAL_DEVICE_IPADDRESS { get; set; }
  }
}
