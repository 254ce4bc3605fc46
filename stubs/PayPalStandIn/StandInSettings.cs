// Stands in for PayPal's Adaptive Payments service: the test account the stand-in accepts and the
// port it listens on.
using System;
using System.Globalization;

namespace PayPalStandIn
{
    /// <summary>
    /// The merchant's API credentials and application id that Pay accepts (anything else gets a
    /// Failure answer, as from PayPal), the buyer who approves, and the port on 127.0.0.1.
    /// Each value comes from the command line (--port, --user, --password, --signature, --app-id,
    /// --buyer), else from the environment (PAYPAL_PORT, PAYPAL_API_USERNAME, PAYPAL_API_PASSWORD,
    /// PAYPAL_API_SIGNATURE, PAYPAL_APPLICATION_ID, PAYPAL_BUYER), else the default below.
    /// </summary>
    public class StandInSettings
    {
        public int Port = 5590;
        public string ApiUsername = "merchant_api1.example.com";
        public string ApiPassword = "StandInPassword";
        public string ApiSignature = "StandInSignature";
        public string ApplicationId = "APP-80W284485P519543T";
        public string BuyerEmail = "buyer@example.com";

        public static StandInSettings FromArguments(string[] args)
        {
            var settings = new StandInSettings();
            settings.Port = int.Parse(Find(args, "--port", "PAYPAL_PORT", settings.Port.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
            settings.ApiUsername = Find(args, "--user", "PAYPAL_API_USERNAME", settings.ApiUsername);
            settings.ApiPassword = Find(args, "--password", "PAYPAL_API_PASSWORD", settings.ApiPassword);
            settings.ApiSignature = Find(args, "--signature", "PAYPAL_API_SIGNATURE", settings.ApiSignature);
            settings.ApplicationId = Find(args, "--app-id", "PAYPAL_APPLICATION_ID", settings.ApplicationId);
            settings.BuyerEmail = Find(args, "--buyer", "PAYPAL_BUYER", settings.BuyerEmail);
            return settings;
        }

        private static string Find(string[] args, string option, string variable, string defaultValue)
        {
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == option)
                {
                    return args[i + 1];
                }
            }
            var value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
