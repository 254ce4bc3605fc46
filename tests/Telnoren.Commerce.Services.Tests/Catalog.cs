using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using Telnoren.Commerce.Tests;
using Telnoren.IoC;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telnoren.Commerce.Services.Tests
{
    /// <summary>
    /// A browser for the services: each Request runs in a new HttpContext (one request scope),
    /// sends the cart cookie the last response set, and may be signed in.
    /// </summary>
    public class Browser
    {
        private const string CartCookie = "__CartId__";
        private string cartId;

        public string UserName { get; set; }

        public string CartId { get { return cartId; } }

        public T Request<T>(Func<T> action)
        {
            var request = new HttpRequest("", "http://127.0.0.1/", "");
            if (cartId != null)
            {
                request.Cookies.Add(new HttpCookie(CartCookie, cartId));
            }
            var response = new HttpResponse(new StringWriter());
            var context = new HttpContext(request, response);
            if (UserName != null)
            {
                context.User = new GenericPrincipal(new GenericIdentity(UserName), new[] { "Customer" });
            }
            HttpContext.Current = context;
            try
            {
                var result = action();
                for (var i = 0; i < response.Cookies.Count; i++)
                {
                    var cookie = response.Cookies[i];
                    if (cookie.Name == CartCookie)
                    {
                        cartId = cookie.Expires != DateTime.MinValue && cookie.Expires < DateTime.Now ? null : cookie.Value;
                    }
                }
                return result;
            }
            finally
            {
                ContextContainer.Current.Dispose();
                HttpContext.Current = null;
            }
        }

        public void Request(Action action)
        {
            Request(() => { action(); return 0; });
        }
    }

    /// <summary>
    /// A catalogue of its own for each test class: a brand and a category holding the products
    /// "Banana" (M, 20.00), "Cherry" (M, 10.00, with an image that is not marked as cover) and
    /// "Apple" (sizes M at 30.00 and S at 5.00), all named after a token no other data holds; a
    /// shipping method, the enabled payment of TestPaymentMethod, a disabled payment and a customer.
    /// </summary>
    public class Catalog
    {
        public readonly string Token = Shop.Unique("t");
        public int BrandId, CategoryId, ShippingId;
        public readonly string DisabledPayment, Customer;
        public readonly Dictionary<string, int> Products = new Dictionary<string, int>();
        public readonly Dictionary<string, int> SaleItems = new Dictionary<string, int>();

        public Catalog()
        {
            KeepTestConfiguration();
            var typeName = Shop.ProductType();
            Shop.Scope(host =>
            {
                var brand = Shop.New<IBrand>();
                brand.Name = Token + " brand";
                brand.ProductTypes = new IProductType[0].AsQueryable();
                Contexts.Brands.EditorBehavior.Post(host, brand);

                var category = Shop.New<ICategory>();
                category.Name = Token + " category";
                Contexts.Categories.EditorBehavior.Post(host, category);
            });

            Shop.Scope(host =>
            {
                var type = Shop.FindProductType(host, typeName);
                var brand = Contexts.Brands.VistorBehavior.QueryBrands(host).Single(i => i.Name == Token + " brand");
                var category = Contexts.Categories.VistorBehavior.QueryCategories(host).Single(i => i.Name == Token + " category");
                BrandId = brand.Id;
                CategoryId = category.Id;
                // Made in this order, so that the order of their ids is neither a name nor a price order.
                Products["Banana"] = Shop.Product(type, Token + " Banana", brand, category, null, null, Tuple.Create("M", 20m));
                Products["Cherry"] = Shop.Product(type, Token + " Cherry", brand, category, null, "cherry.png", Tuple.Create("M", 10m));
                Products["Apple"] = Shop.Product(type, Token + " Apple", brand, category, null, null, Tuple.Create("M", 30m), Tuple.Create("S", 5m));
            });

            Shop.Scope(host =>
            {
                foreach (var product in Contexts.Products.VistorBehavior.QueryProducts(host).Where(i => i.Name.StartsWith(Token)).ToList())
                {
                    foreach (var item in product.SaleItems)
                    {
                        SaleItems[product.Name.Substring(Token.Length + 1) + " " + item.ProductVariations.Single().Value] = item.Id;
                    }
                }
            });

            ShippingId = Shop.Shipping();
            if (!Shop.Scope(host => Contexts.Payments.VistorBehavior.QueryPayments(host).Any(i => i.MethodName == TestPaymentMethod.MethodName)))
            {
                Shop.Payment(TestPaymentMethod.MethodName, surcharge: 0);
            }
            DisabledPayment = Shop.Payment(Token + "off", false);
            Customer = Shop.Customer(Token + "cust");
        }

        /// <summary>
        /// The first use of System.Web's configuration (an HttpCookie reads its defaults from it, and
        /// needs an application path for that) makes Mono read the configuration as a web
        /// application's, and outside a web server that has none of this test's App.config. So
        /// HttpRuntime starts here, and then the App.config is put back in place.
        /// </summary>
        private static void KeepTestConfiguration()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            if (HttpRuntime.AppDomainAppVirtualPath != null && ConfigurationManager.ConnectionStrings["TelnorenCommerceConnectionString"] == null)
            {
                var client = Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true);
                typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { client });
            }
        }
    }
}
