/*
 * Merchant PayPal settings that TryToPay reads through Services.FindSettings to authenticate and
 * address each Pay call.
 */
namespace Telnoren.Commerce.Payments.PayPal.Models {
  public class Settings {
    public string APIUsername { get; set; }

    public string APIPassword { get; set; }

    public string APISignature { get; set; }

    public string MerchantAccount { get; set; }

    public bool GoLive { get; set; }
  }
}
