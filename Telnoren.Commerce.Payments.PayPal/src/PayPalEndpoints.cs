using System.Configuration;

namespace Telnoren.Commerce.Payments.PayPal {
  /// <summary>
  /// PayPal's addresses and the application id, read from appSettings, with PayPal's own values as
  /// defaults. GoLive picks the live endpoints, otherwise the sandbox ones are used.
  /// </summary>
  internal static class PayPalEndpoints {
    private static string Setting(string key, string defaultValue) {
      string value = ConfigurationManager.AppSettings[key];
      return string.IsNullOrEmpty(value) ? defaultValue : value;
    }

    /// <summary>
    /// The base URL of the Adaptive Payments API; the operation name ("Pay") follows it.
    /// </summary>
    public static string ApiBase(bool goLive) {
      return goLive
        ? Setting("PayPal.ApiBase", "https://svcs.paypal.com/AdaptivePayments/")
        : Setting("PayPal.SandboxApiBase", "https://svcs.sandbox.paypal.com/AdaptivePayments/");
    }

    /// <summary>
    /// The webscr URL: the buyer's approval page (cmd=_ap-payment) and the IPN validation
    /// (cmd=_notify-validate).
    /// </summary>
    public static string Webscr(bool goLive) {
      return goLive
        ? Setting("PayPal.Webscr", "https://www.paypal.com/cgi-bin/webscr")
        : Setting("PayPal.SandboxWebscr", "https://www.sandbox.paypal.com/cgi-bin/webscr");
    }

    /// <summary>
    /// The X-PAYPAL-APPLICATION-ID every Pay call sends (default: PayPal's public sandbox id).
    /// </summary>
    public static string ApplicationId {
      get { return Setting("PayPal.ApplicationId", "APP-80W284485P519543T"); }
    }
  }
}
