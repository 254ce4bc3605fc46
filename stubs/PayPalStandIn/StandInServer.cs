// Stands in for PayPal's Adaptive Payments service on 127.0.0.1 (plain http): the Pay operation
// (NV format), the buyer's approval page, the IPN sent to the shop when the buyer approves, and
// the IPN validation (cmd=_notify-validate) answering VERIFIED or INVALID from what was sent.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

namespace PayPalStandIn
{
    /// <summary>
    /// Paths as at PayPal: POST /AdaptivePayments/Pay; GET /cgi-bin/webscr?cmd=_ap-payment&amp;paykey=…
    /// shows the approval page (add &amp;action=approve or &amp;action=cancel to skip it); POST
    /// /cgi-bin/webscr with cmd=_notify-validate validates an IPN. Each request runs on its own
    /// thread, since the shop validates the IPN while the approval is still posting it.
    /// </summary>
    public class StandInServer : IDisposable
    {
        private class IssuedPayment
        {
            public string PayKey;
            public NameValueCollection Request;
            public NameValueCollection Ipn;
        }

        private readonly StandInSettings settings;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, IssuedPayment> payments = new Dictionary<string, IssuedPayment>();
        private Thread loop;

        public StandInServer(StandInSettings settings)
        {
            this.settings = settings;
            listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + settings.Port.ToString(CultureInfo.InvariantCulture) + "/"; }
        }

        public void Start()
        {
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true, Name = "PayPal stand-in" };
            loop.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                ThreadPool.QueueUserWorkItem(state => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
            try
            {
                if (path == "/adaptivepayments/pay" && request.HttpMethod == "POST")
                {
                    Pay(context, ReadForm(request));
                }
                else if (path == "/cgi-bin/webscr")
                {
                    var fields = request.HttpMethod == "POST" ? ReadForm(request) : request.QueryString;
                    if (fields["cmd"] == "_notify-validate")
                    {
                        Validate(context, fields);
                    }
                    else if (fields["cmd"] == "_ap-payment")
                    {
                        Approval(context, fields["paykey"], fields["action"]);
                    }
                    else
                    {
                        Send(context, 400, "text/html", Page("Unknown command", "The cmd value is missing or unknown."));
                    }
                }
                else
                {
                    Send(context, 404, "text/html", Page("Not found", "There is nothing at " + path + "."));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0} {1}: {2}", request.HttpMethod, request.Url.PathAndQuery, ex);
                try { Send(context, 500, "text/plain", "Internal error"); } catch (Exception) { }
            }
        }

        private void Pay(HttpListenerContext context, NameValueCollection form)
        {
            var headers = context.Request.Headers;
            var answer = new List<KeyValuePair<string, string>>();
            answer.Add(Pair("responseEnvelope.timestamp", DateTimeOffset.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", CultureInfo.InvariantCulture)));
            // Only the four security headers are checked. PayPal also rejects a Pay that lacks
            // required fields such as returnUrl, cancelUrl, currencyCode or a receiver, but this
            // stub accepts any body and stores it as sent.
            string error = CheckPay(headers);
            answer.Add(Pair("responseEnvelope.ack", error == null ? "Success" : "Failure"));
            answer.Add(Pair("responseEnvelope.correlationId", RandomText("0123456789abcdef", 13)));
            answer.Add(Pair("responseEnvelope.build", typeof(StandInServer).Assembly.GetName().Version.ToString()));
            if (error == null)
            {
                var payment = new IssuedPayment
                {
                    PayKey = "AP-" + RandomText("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", 17),
                    Request = form
                };
                lock (payments)
                {
                    payments[payment.PayKey] = payment;
                }
                // PayPal's successful Pay answer also carries paymentExecStatus, which this stub
                // leaves out.
                answer.Add(Pair("payKey", payment.PayKey));
            }
            else
            {
                // PayPal's error entries also carry errorId, domain, severity and category; here
                // only the message is sent.
                answer.Add(Pair("error(0).message", error));
            }
            Send(context, 200, "text/plain", Encode(answer));
        }

        /// <summary>
        /// Null when PayPal would take the request's credentials, else PayPal's message.
        /// </summary>
        private string CheckPay(NameValueCollection headers)
        {
            if (headers["X-PAYPAL-SECURITY-USERID"] != settings.ApiUsername
                || headers["X-PAYPAL-SECURITY-PASSWORD"] != settings.ApiPassword
                || headers["X-PAYPAL-SECURITY-SIGNATURE"] != settings.ApiSignature)
            {
                return "Authentication failed. API credentials are incorrect.";
            }
            if (headers["X-PAYPAL-APPLICATION-ID"] != settings.ApplicationId)
            {
                return "The X-PAYPAL-APPLICATION-ID header contains an invalid value";
            }
            return null;
        }

        private void Approval(HttpListenerContext context, string payKey, string action)
        {
            IssuedPayment payment;
            lock (payments)
            {
                payments.TryGetValue(payKey ?? string.Empty, out payment);
            }
            if (payment == null)
            {
                Send(context, 404, "text/html", Page("Payment not found", "There is no payment with this pay key."));
                return;
            }
            var request = payment.Request;
            if (string.IsNullOrEmpty(action))
            {
                // PayPal makes the buyer sign in. Here the buyer named is the fixed BuyerEmail
                // from the settings, and any visitor can approve.
                var details = string.Format(CultureInfo.InvariantCulture,
                    "<p>Pay <b>{0} {1}</b> to {2}.</p><p>{3}</p>",
                    Html(request["receiverList.receiver(0).amount"]), Html(request["currencyCode"]),
                    Html(request["receiverList.receiver(0).email"]), Html(request["memo"]))
                    + "<form method=\"post\" action=\"/cgi-bin/webscr\">"
                    + "<input type=\"hidden\" name=\"cmd\" value=\"_ap-payment\" />"
                    + "<input type=\"hidden\" name=\"paykey\" value=\"" + Html(payment.PayKey) + "\" />"
                    + "<p>Signed in as " + Html(settings.BuyerEmail) + "</p>"
                    + "<button type=\"submit\" name=\"action\" value=\"approve\">Approve</button> "
                    + "<button type=\"submit\" name=\"action\" value=\"cancel\">Cancel</button></form>";
                Send(context, 200, "text/html", Page("Approve your payment", details));
                return;
            }
            if (action == "cancel")
            {
                Redirect(context, request["cancelUrl"]);
                return;
            }
            if (action != "approve")
            {
                Send(context, 400, "text/html", Page("Unknown action", "The action must be approve or cancel."));
                return;
            }
            lock (payment)
            {
                payment.Ipn = BuildIpn(payment);
            }
            if (!string.IsNullOrEmpty(request["ipnNotificationUrl"]))
            {
                PostIpn(request["ipnNotificationUrl"], payment.Ipn);
            }
            Redirect(context, request["returnUrl"]);
        }

        /// <summary>
        /// The IPN of a completed Pay: its pay key, the status the shop reads, and the signature
        /// that makes it PayPal's (a sent IPN is VERIFIED only when posted back unchanged).
        /// </summary>
        private static NameValueCollection BuildIpn(IssuedPayment payment)
        {
            // PayPal's Adaptive Payments IPN carries many more fields, such as the sender's email,
            // the amounts and the transaction details; this stub sends only these three.
            var ipn = new NameValueCollection();
            ipn.Add("pay_key", payment.PayKey);
            ipn.Add("status", "COMPLETED");
            ipn.Add("verify_sign", RandomText("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz", 56));
            return ipn;
        }

        private static void PostIpn(string address, NameValueCollection ipn)
        {
            var data = Encoding.UTF8.GetBytes(Encode(ipn.AllKeys.Select(k => Pair(k, ipn[k]))));
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                request.ContentLength = data.Length;
                request.Timeout = 60000;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Console.WriteLine("IPN to {0}: {1}", address, (int)response.StatusCode);
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                Console.Error.WriteLine("IPN to {0} failed: {1}", address, response != null ? ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture) : ex.Message);
            }
        }

        /// <summary>
        /// VERIFIED when the posted fields (cmd left out, in any order) are exactly those of the IPN
        /// sent for that pay key, else INVALID.
        /// </summary>
        private void Validate(HttpListenerContext context, NameValueCollection fields)
        {
            IssuedPayment payment;
            lock (payments)
            {
                payments.TryGetValue(fields["pay_key"] ?? string.Empty, out payment);
            }
            NameValueCollection sent = null;
            if (payment != null)
            {
                lock (payment)
                {
                    sent = payment.Ipn;
                }
            }
            // PayPal expects the fields posted back in their original order after
            // cmd=_notify-validate. This stub ignores both the order and where cmd stands.
            var received = fields.AllKeys.Where(k => k != "cmd").ToList();
            var same = sent != null
                && received.Count == sent.Count
                && received.All(k => k != null && sent[k] != null && sent[k] == fields[k]);
            Send(context, 200, "text/html", same ? "VERIFIED" : "INVALID");
        }

        private static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8);
            }
        }

        private static void Redirect(HttpListenerContext context, string location)
        {
            context.Response.RedirectLocation = location;
            Send(context, 302, "text/html", Page("Redirect", "<a href=\"" + Html(location) + "\">Continue</a>"));
        }

        private static void Send(HttpListenerContext context, int status, string contentType, string body)
        {
            var data = Encoding.UTF8.GetBytes(body);
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=UTF-8";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
            Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.PathAndQuery, status);
        }

        private static string Page(string title, string body)
        {
            return "<!DOCTYPE html><html><head><title>" + Html(title) + " - PayPal stand-in</title></head><body><h1>"
                + Html(title) + "</h1>" + body + "</body></html>";
        }

        private static string Html(string text)
        {
            return HttpUtility.HtmlEncode(text ?? string.Empty);
        }

        private static KeyValuePair<string, string> Pair(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }

        private static string Encode(IEnumerable<KeyValuePair<string, string>> pairs)
        {
            return string.Join("&", pairs.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value ?? string.Empty)));
        }

        private static string RandomText(string alphabet, int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return new string(bytes.Select(b => alphabet[b % alphabet.Length]).ToArray());
        }
    }
}
