// Stands in for PayPal's Adaptive Payments service: the test account the stand-in accepts and the
// port it listens on.
using System;

namespace PayPalStandIn
{
    /// <summary>
    /// The merchant's API credentials and application id that Pay accepts (anything else gets a
    /// Failure answer, as from PayPal), the buyer who approves, and the port on 127.0.0.1
    /// (PAYPAL_PORT, which scripts/web.sh passes, else 5590).
    /// </summary>
    public class StandInSettings
    {
        public int Port = int.Parse(Environment.GetEnvironmentVariable("PAYPAL_PORT") ?? "5590");
        public string ApiUsername = "merchant_api1.example.com";
        public string ApiPassword = "StandInPassword";
        public string ApiSignature = "StandInSignature";
        public string ApplicationId = "APP-80W284485P519543T";
        public string BuyerEmail = "buyer@example.com";
    }
}
