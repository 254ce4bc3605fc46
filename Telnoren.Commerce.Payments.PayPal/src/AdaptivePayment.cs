/*
 * Sends one Pay request to PayPal's Adaptive Payments API and turns the reply into a stored row
 * and a redirect. Pay builds a form-encoded name/value body. Post sends it with the credential and
 * client headers and parses the reply back into name/value pairs. Pay then records payKey,
 * correlation id, build and UTC timestamp in a Payment_Paypal_OrderToken row. One fresh Guid ties
 * the row, PayPal's trackingId and the IPN address together. The row is saved before the outcome
 * is acted on, and Pay reads HttpContext.Current, so it must run inside an ASP.NET request.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace Telnoren.Commerce.Payments.PayPal {
  /// <summary>
  /// Client of the Pay operation of PayPal's Adaptive Payments API in the NV format. Pay registers
  /// the payment with PayPal, keeps PayPal's answer in a Payment_Paypal_OrderToken row and sends
  /// the buyer to PayPal's approval page. PayPal then posts the IPN to
  /// commerce/shop/payments/paypal/ipn/{OrderTraceToken}.
  /// </summary>
  public class AdaptivePayment {
    /// <summary>
    /// Credentials sent as the X-PAYPAL-SECURITY headers on every request Post makes; the
    /// constructor sets them once.
    /// </summary>
    private Authentication _Authentication;

    public AdaptivePayment(Authentication authentication) {
      this._Authentication = authentication;
    }

    /// <summary>
    /// Ends the current response with the redirect to PayPal when PayPal accepts the payment. When
    /// PayPal refuses it, the row is stored with ExecStatus 0 and an InvalidOperationException
    /// carries PayPal's message.
    /// </summary>
    public void Pay(Payload payload, ClientIndentification client, bool goLive, string receiverEmail,
      decimal amount, string currencyCode, int orderId, string returnUrl) {
      HttpContext http = HttpContext.Current;
      // A new token for each call. It is the IPN route value, the trackingId (32 hex digits
      // without dashes, format N) and the row's OrderTraceToken, so a later IPN can be matched
      // back to this row.
      Guid orderTraceToken = Guid.NewGuid();
      UrlHelper url = new UrlHelper(http.Request.RequestContext);
      // Callback URLs are built absolute with the current request's scheme, so PayPal can reach
      // them from outside; a page served over https yields https callbacks.
      string scheme = http.Request.Url.Scheme;

      StringBuilder body = new StringBuilder();
      Append(body, "actionType", "PAY");
      Append(body, "currencyCode", currencyCode);
      Append(body, "receiverList.receiver(0).email", receiverEmail);
      // Invariant culture with two decimals keeps a dot separator whatever the server culture is:
      // 12.5m is sent as 12.50 and 3.456m as 3.46.
      Append(body, "receiverList.receiver(0).amount", amount.ToString("0.00", CultureInfo.InvariantCulture));
      Append(body, "returnUrl", returnUrl);
      Append(body, "cancelUrl", url.RouteUrl("PayPal_Cancel", null, scheme));
      Append(body, "ipnNotificationUrl", url.RouteUrl("PayPal_IPN", new { token = orderTraceToken }, scheme));
      Append(body, "requestEnvelope.errorLanguage", "en_US");
      Append(body, "trackingId", orderTraceToken.ToString("N"));
      Append(body, "memo", "Order " + orderId.ToString(CultureInfo.InvariantCulture));

      // A WebException from Post, for a network failure or an HTTP error status, propagates before
      // any row is written.
      NameValueCollection response = Post(PayPalEndpoints.ApiBase(goLive) + "Pay", payload, client, body.ToString());
      string ack = response["responseEnvelope.ack"];
      // Only these two ack values count as accepted; Failure, a missing ack or any other value
      // takes the refusal path.
      bool success = ack == "Success" || ack == "SuccessWithWarning";

      // On refusal PayKey stays null even if the reply carries one, and ExecStatus is 0. Fields
      // missing from the reply become null.
      Payment_Paypal_OrderToken orderToken = new Payment_Paypal_OrderToken() {
        OrderID = orderId,
        OrderTraceToken = orderTraceToken,
        PayKey = success ? response["payKey"] : null,
        Correlation = response["responseEnvelope.correlationId"],
        Build = response["responseEnvelope.build"],
        TimeStamp = ParseTimeStamp(response["responseEnvelope.timestamp"]),
        ExecStatus = (byte)(success ? 1 : 0),
        CreateTime = DateTime.Now
      };
      PaypalDataContext context = Services.Current.DataContext;
      context.Payment_Paypal_OrderTokens.InsertOnSubmit(orderToken);
      // Saved before the success check, so a refused call is recorded too. If SubmitChanges
      // throws, neither the exception below nor the redirect happens.
      context.SubmitChanges();

      if (!success) {
        // PayPal's first error message is preferred; otherwise the message names the ack, or says
        // nothing came back when there was no ack.
        throw new InvalidOperationException(response["error(0).message"] ?? ("PayPal answered " + (ack ?? "nothing") + "."));
      }
      // The pay key is URL-encoded into the approval page address. Passing true ends the current
      // response, so nothing after Pay runs in this request.
      http.Response.Redirect(PayPalEndpoints.Webscr(goLive) + "?cmd=_ap-payment&paykey=" + HttpUtility.UrlEncode(orderToken.PayKey), true);
    }

    /// <summary>
    /// Adds one key=value pair, with '&amp;' only between pairs. Only the value is URL-encoded, and
    /// null is sent as empty. Example: an empty builder plus memo and "Order 42" gives
    /// memo=Order+42, and a second pair then starts with '&amp;'.
    /// </summary>
    private static void Append(StringBuilder body, string key, string value) {
      if (body.Length > 0) {
        body.Append("&");
      }
      body.Append(key).Append("=").Append(HttpUtility.UrlEncode(value ?? string.Empty));
    }

    /// <summary>
    /// Posts the body to the address and parses PayPal's name/value reply into a collection in
    /// which absent keys read as null.
    /// </summary>
    private NameValueCollection Post(string address, Payload payload, ClientIndentification client, string body) {
      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
      request.Method = "POST";
      request.ContentType = "application/x-www-form-urlencoded";
      AddHeader(request, "X-PAYPAL-SECURITY-USERID", this._Authentication.X_PAYPAL_SECURITY_USERID);
      AddHeader(request, "X-PAYPAL-SECURITY-PASSWORD", this._Authentication.X_PAYPAL_SECURITY_PASSWORD);
      AddHeader(request, "X-PAYPAL-SECURITY-SIGNATURE", this._Authentication.X_PAYPAL_SECURITY_SIGNATURE);
      AddHeader(request, "X-PAYPAL-SECURITY-SUBJECT", this._Authentication.X_PAYPAL_SECURITY_SUBJECT);
      AddHeader(request, "X-PAYPAL-REQUEST-DATA-FORMAT", payload.X_PAYPAL_REQUEST_DATA_FORMAT.ToString());
      AddHeader(request, "X-PAYPAL-RESPONSE-DATA-FORMAT", payload.X_PAYPAL_RESPONSE_DATA_FORMAT.ToString());
      AddHeader(request, "X-PAYPAL-APPLICATION-ID", client.X_PAYPAL_APPLICATION_ID);
      AddHeader(request, "X-PAYPAL-DEVICE-ID", client.X_PAYPAL_DEVICE_ID);
      AddHeader(request, "X-PAYPAL-DEVICE-IPADDRESS", client.X_PAYPAL_DEVICE_IPADDRESS);

      // The length is taken from the UTF-8 bytes actually written and is set before the request
      // stream is opened.
      byte[] data = Encoding.UTF8.GetBytes(body);
      request.ContentLength = data.Length;
      using (Stream stream = request.GetRequestStream()) {
        stream.Write(data, 0, data.Length);
      }
      using (WebResponse response = request.GetResponse())
      using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8)) {
        // ParseQueryString URL-decodes each pair, so responseEnvelope.ack=Success becomes the
        // entry that Pay reads by that key.
        return HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8);
      }
    }

    /// <summary>
    /// Headers with null or empty values are left out rather than sent empty, so optional settings
    /// such as the subject can stay unset.
    /// </summary>
    private static void AddHeader(HttpWebRequest request, string name, string value) {
      if (!string.IsNullOrEmpty(value)) {
        request.Headers[name] = value;
      }
    }

    /// <summary>
    /// PayPal's timestamps carry their offset (2011-05-19T00:03:43.489-07:00); the row keeps UTC.
    /// </summary>
    private static DateTime? ParseTimeStamp(string value) {
      DateTimeOffset timeStamp;
      // A null or unreadable value gives null rather than an exception. With offset -07:00, a
      // local reading of 00:03 becomes 07:03 UTC.
      if (DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out timeStamp)) {
        return timeStamp.UtcDateTime;
      }
      return null;
    }
  }
}
