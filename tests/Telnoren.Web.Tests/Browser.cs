using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// A browser on the started site: keeps its cookies (sign-in, cart), follows redirects (unless
    /// told not to) and fills in and submits the forms of the page it shows, as a user would.
    /// </summary>
    public class Browser
    {
        private readonly CookieContainer cookies = new CookieContainer();
        private readonly bool followRedirects;

        public Browser(bool followRedirects = true)
        {
            this.followRedirects = followRedirects;
        }

        /// <summary>
        /// A browser signed in as the given user (by default the seeded administrator) that does
        /// not follow redirects unless told to.
        /// </summary>
        public static Browser SignedIn(string userName = "admin", string password = "Change.Me1", bool followRedirects = false)
        {
            return new Browser(followRedirects).Post("/Status/LogOn", "UserName", userName, "Password", password);
        }

        /// <summary>
        /// A new customer puts one of the catalogue's product in the cart and checks out with the
        /// payment method; the browser shows the order's summary before it is placed (Cart/Pay).
        /// </summary>
        public static Browser Checkout(Catalog shop, string payment)
        {
            var browser = new Browser();
            browser.Register();
            return browser.Get("/Product/View/" + shop.ProductId).Submit("/Cart/Add", "amount", "1")
                .Follow("Check out")
                .Submit("/Cart/Checkout", "FirstName", "Ann", "LastName", "Lee", "Address1", "1 Main St", "City", "Springfield",
                    "Postcode", "12345", "Country", "US", "Shipping", shop.ShippingId.ToString(), "Payment", payment)
                .Submit("/Cart/Payment");
        }

        /// <summary>
        /// Opens the account's order list and gives the id of the newest order.
        /// </summary>
        public string LastOrderId()
        {
            return Regex.Match(Get(Site.BaseUrl + "/Account/Orderlist").Html, @"/Account/Order\?orderid=(\d+)").Groups[1].Value;
        }

        /// <summary>
        /// The id in the "Edit/{id}" link of the named item on the list page.
        /// </summary>
        public string IdOf(string listUrl, string name)
        {
            return Regex.Match(Get(listUrl).Html, "Edit/(\\d+)\">" + name).Groups[1].Value;
        }

        static Browser()
        {
            // By default the parser leaves a form empty, its fields beside it.
            HtmlNode.ElementsFlags.Remove("form");
        }

        /// <summary>
        /// The address of the page shown, after redirects.
        /// </summary>
        public Uri Url { get; private set; }

        public HttpStatusCode Status { get; private set; }

        /// <summary>
        /// The Location header of the last answer (a redirect that was not followed).
        /// </summary>
        public string Location { get; private set; }

        /// <summary>
        /// The answer as it came: a page's HTML, or the JSON of an action answering JSON.
        /// </summary>
        public string Html { get; private set; }

        public HtmlDocument Page { get; private set; }

        /// <summary>
        /// The page's visible text (no scripts), entities decoded and white space collapsed.
        /// </summary>
        public string Text
        {
            get
            {
                var body = Page.DocumentNode.SelectSingleNode("//body") ?? Page.DocumentNode;
                var text = string.Concat(body.DescendantsAndSelf().OfType<HtmlTextNode>()
                    .Where(i => i.ParentNode.Name != "script")
                    .Select(i => HtmlEntity.DeEntitize(i.Text) + " "));
                return Regex.Replace(text, @"\s+", " ");
            }
        }

        public Browser Get(string url)
        {
            return Request("GET", url, null);
        }

        /// <summary>
        /// Posts the fields, given as name, value, name, value...
        /// </summary>
        public Browser Post(string url, params string[] fields)
        {
            return Request("POST", url, Encode(Pairs(fields)));
        }

        /// <summary>
        /// Posts the content as it is, e.g. a multipart form with a file.
        /// </summary>
        public Browser Post(string url, HttpContent content)
        {
            return Request("POST", url, content.ReadAsByteArrayAsync().Result, content.Headers.ContentType.ToString());
        }

        /// <summary>
        /// Follows the first link whose text is <paramref name="text"/>.
        /// </summary>
        public Browser Follow(string text)
        {
            var link = Page.DocumentNode.Descendants("a").FirstOrDefault(i => HtmlEntity.DeEntitize(i.InnerText).Trim() == text);
            if (link == null)
            {
                throw new InvalidOperationException("No link \"" + text + "\" on " + Url);
            }
            return Get(Attribute(link, "href"));
        }

        /// <summary>
        /// The fields a form of the page sends as it stands: inputs (checkboxes only when ticked),
        /// the selected (else the first) option of each select, and textareas. The form is found
        /// by its id or its action's path.
        /// </summary>
        public List<KeyValuePair<string, string>> Form(string form)
        {
            var fields = new List<KeyValuePair<string, string>>();
            foreach (var field in FindForm(form).Descendants().Where(i => i.GetAttributeValue("name", null) != null))
            {
                var name = Attribute(field, "name");
                var type = field.GetAttributeValue("type", "text").ToLowerInvariant();
                if (field.Name == "input" && type != "submit" && ((type != "checkbox" && type != "radio") || field.Attributes["checked"] != null))
                {
                    fields.Add(Pair(name, Attribute(field, "value") ?? (type == "checkbox" ? "on" : "")));
                }
                else if (field.Name == "select")
                {
                    var options = field.Descendants("option").ToList();
                    var option = options.FirstOrDefault(i => i.Attributes["selected"] != null) ?? options.FirstOrDefault();
                    if (option != null)
                    {
                        fields.Add(Pair(name, Attribute(option, "value")));
                    }
                }
                else if (field.Name == "textarea")
                {
                    fields.Add(Pair(name, HtmlEntity.DeEntitize(field.InnerText)));
                }
            }
            return fields;
        }

        /// <summary>
        /// Fills in a form of the page (see Form) with the fields given as name, value, ... (a null
        /// value leaves the field out, e.g. unticks a checkbox) and sends it by its method.
        /// </summary>
        public Browser Submit(string form, params string[] fields)
        {
            var values = Form(form);
            foreach (var field in Pairs(fields))
            {
                values.RemoveAll(i => i.Key == field.Key);
                if (field.Value != null)
                {
                    values.Add(field);
                }
            }
            var node = FindForm(form);
            var action = Attribute(node, "action") ?? Url.PathAndQuery;
            if (node.GetAttributeValue("method", "get").ToLowerInvariant() == "post")
            {
                return Request("POST", action, Encode(values));
            }
            return Request("GET", action.Split('?')[0] + "?" + Encode(values), null);
        }

        /// <summary>
        /// Registers a new customer with a user name no one else has, signed in afterwards.
        /// </summary>
        public string Register(string password = "Secret.1")
        {
            var name = Catalog.Unique("user");
            Get("/Register").Submit("/Register", "UserName", name, "Email", name + "@example.com", "Password", password, "ConfirmPassword", password);
            return name;
        }

        public Browser LogOn(string userName, string password)
        {
            return Get("/Status/LogOn").Submit("/Status/LogOn", "UserName", userName, "Password", password);
        }

        private HtmlNode FindForm(string form)
        {
            var node = Page.DocumentNode.Descendants("form").FirstOrDefault(i =>
                i.Id == form || (Attribute(i, "action") ?? "").Split('?')[0].Equals(form, StringComparison.OrdinalIgnoreCase));
            if (node == null)
            {
                throw new InvalidOperationException("No form \"" + form + "\" on " + Url);
            }
            return node;
        }

        private Browser Request(string method, string url, string body)
        {
            return Request(method, url, body == null ? null : Encoding.UTF8.GetBytes(body), "application/x-www-form-urlencoded");
        }

        private Browser Request(string method, string url, byte[] data, string contentType)
        {
            var address = new Uri(Url ?? new Uri(Site.BaseUrl), url);
            for (var redirects = 0; ; redirects++)
            {
                var request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = method;
                request.CookieContainer = cookies;
                request.AllowAutoRedirect = false;
                request.ServicePoint.Expect100Continue = false;
                request.Timeout = 60000;
                if (data != null)
                {
                    request.ContentType = contentType;
                    request.ContentLength = data.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response != null)
                {
                    response = (HttpWebResponse)e.Response;
                }
                using (response)
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    Url = address;
                    Status = response.StatusCode;
                    Html = reader.ReadToEnd();
                    var location = Location = response.Headers["Location"];
                    if (followRedirects && (int)Status / 100 == 3 && location != null && redirects < 10)
                    {
                        address = new Uri(address, location);
                        method = "GET";
                        data = null;
                        continue;
                    }
                }
                Page = new HtmlDocument();
                Page.LoadHtml(Html);
                return this;
            }
        }

        private static string Attribute(HtmlNode node, string name)
        {
            var value = node.GetAttributeValue(name, null);
            return value == null ? null : HtmlEntity.DeEntitize(value);
        }

        private static KeyValuePair<string, string> Pair(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        private static IEnumerable<KeyValuePair<string, string>> Pairs(string[] fields)
        {
            for (var i = 0; i < fields.Length; i += 2)
            {
                yield return Pair(fields[i], fields[i + 1]);
            }
        }

        private static string Encode(IEnumerable<KeyValuePair<string, string>> fields)
        {
            return string.Join("&", fields.Select(i => Uri.EscapeDataString(i.Key) + "=" + Uri.EscapeDataString(i.Value ?? "")));
        }
    }
}
