using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using Telnoren.Commerce.AddIn;
using Telnoren.Domain;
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
        public readonly string Token = "t" + Guid.NewGuid().ToString("N").Substring(0, 10);
        public int BrandId, CategoryId, ShippingId;
        public readonly string DisabledPayment, Customer;
        public readonly Dictionary<string, int> Products = new Dictionary<string, int>();
        public readonly Dictionary<string, int> SaleItems = new Dictionary<string, int>();

        public Catalog()
        {
            KeepTestConfiguration();
            var typeName = Token + " type";
            Scope(host =>
            {
                var size = New<IVariation>();
                size.Name = "Size";
                size.DataFormat = DataFormat.Text;
                size.Selections = new List<string> { "S", "M" };
                size.ValidationRules = new List<IValidationRule>();
                size.WebControl = ObjectContainer.CreateInstances<IWebControl>().Single(i => i.Name == "DropdownList");
                var material = New<ICustomField>();
                material.Name = "Material";
                material.DataFormat = DataFormat.Text;
                material.Selections = new List<string>();
                material.ValidationRules = new List<IValidationRule>();
                material.WebControl = ObjectContainer.CreateInstances<IWebControl>().Single(i => i.Name == "Textbox");
                var type = New<IProductType>();
                type.Name = typeName;
                type.IsEnable = true;
                type.CustomFields = new List<ICustomField> { material };
                type.Variations = new List<IVariation> { size };
                Save<IProductTypeRepository>(repo => repo.Post(type));

                var brand = New<IBrand>();
                brand.Name = Token + " brand";
                brand.ProductTypes = new IProductType[0].AsQueryable();
                Contexts.Brands.EditorBehavior.Post(host, brand);

                var category = New<ICategory>();
                category.Name = Token + " category";
                Contexts.Categories.EditorBehavior.Post(host, category);

                var shipping = New<IShipping>();
                shipping.Name = Token + " ship";
                var rule = New<IShippingCostRule>();
                rule.From = 0;
                rule.To = 1000;
                rule.Cost = 5;
                shipping.ShippingCostRules = new List<IShippingCostRule> { rule };
                Contexts.Shippings.EditorBehavior.Post(host, shipping);

                if (!Contexts.Payments.VistorBehavior.QueryPayments(host).Any(i => i.MethodName == TestPaymentMethod.MethodName))
                {
                    Contexts.Payments.EditorBehavior.Post(host, Payment(TestPaymentMethod.MethodName, true));
                }
                Contexts.Payments.EditorBehavior.Post(host, Payment(Token + "off", false));
            });

            Scope(host =>
            {
                var type = Contexts.ProductTypes.VistorBehavior.QueryProductTypes(host).Single(i => i.Name == typeName);
                var brand = Contexts.Brands.VistorBehavior.QueryBrands(host).Single(i => i.Name == Token + " brand");
                var category = Contexts.Categories.VistorBehavior.QueryCategories(host).Single(i => i.Name == Token + " category");
                // Made in this order, so that the order of their ids is neither a name nor a price order.
                Product(type, brand, category, "Banana", null, Tuple.Create("M", 20m));
                Product(type, brand, category, "Cherry", "cherry.png", Tuple.Create("M", 10m));
                Product(type, brand, category, "Apple", null, Tuple.Create("M", 30m), Tuple.Create("S", 5m));
            });

            Scope(host =>
            {
                BrandId = Contexts.Brands.VistorBehavior.QueryBrands(host).Single(i => i.Name == Token + " brand").Id;
                CategoryId = Contexts.Categories.VistorBehavior.QueryCategories(host).Single(i => i.Name == Token + " category").Id;
                ShippingId = Contexts.Shippings.VistorBehavior.QueryShippings(host).Single(i => i.Name == Token + " ship").Id;
                foreach (var product in Contexts.Products.VistorBehavior.QueryProducts(host).Where(i => i.Name.StartsWith(Token)).ToList())
                {
                    var name = product.Name.Substring(Token.Length + 1);
                    Products[name] = product.Id;
                    foreach (var item in product.SaleItems)
                    {
                        SaleItems[name + " " + item.ProductVariations.Single().Value] = item.Id;
                    }
                }
            });
            DisabledPayment = Token + "off";

            Customer = Token + "cust";
            Scope(host =>
            {
                var customer = New<ICustomer>();
                customer.UserName = Customer;
                customer.FirstName = "Ann";
                customer.MailAddress = Customer + "@example.com";
                customer.Country = Contexts.Countries.VistorBehavior.QueryCountries(host).Single(i => i.CountryCode == "US");
                Contexts.Customers.EditorBehavior.Post(host, customer, "Secret.1");
            });
        }

        private static IPayment Payment(string name, bool enabled)
        {
            var payment = New<IPayment>();
            payment.MethodName = name;
            payment.HeadLine = name;
            payment.AmountChange = 0;
            payment.PercentChange = 0;
            payment.IsEnable = enabled;
            return payment;
        }

        private void Product(IProductType type, IBrand brand, ICategory category, string name, string image, params Tuple<string, decimal>[] sizes)
        {
            var product = New<IProduct>();
            product.Name = Token + " " + name;
            product.ProductType = type;
            product.Brand = brand;
            var field = New<IProductCustomField>();
            field.CustomField = type.CustomFields.Single();
            field.Value = "Wool";
            product.ProductCustomFields = new List<IProductCustomField> { field };
            product.SaleItems = sizes.Select(size =>
            {
                var item = New<ISaleItem>();
                item.SKU = Token + name + size.Item1;
                item.RetailPrice = size.Item2;
                item.Stock = 5;
                var variation = New<IProductVariation>();
                variation.Variation = type.Variations.Single();
                variation.Value = size.Item1;
                item.ProductVariations = new List<IProductVariation> { variation };
                return item;
            }).ToList();
            product.ProductImages = new List<IProductImage>();
            if (image != null)
            {
                var productImage = New<IProductImage>();
                productImage.Name = image;
                productImage.CoverImage = false;
                product.ProductImages.Add(productImage);
            }
            product.Categories = new List<ICategory> { category };
            Save<IProductRepository>(repo => repo.Post(product));
        }

        /// <summary>
        /// The first use of System.Web's HttpRuntime (the services build image URLs from
        /// HttpRuntime.AppDomainAppVirtualPath) makes Mono read the configuration as a web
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

        public static T New<T>()
        {
            return ObjectContainer.CreateInstance<T>();
        }

        public static void Scope(Action<ServiceHost> request)
        {
            using (ContextContainer.BeginScope())
            {
                request(new ServiceHost());
            }
        }

        public static T Scope<T>(Func<ServiceHost, T> request)
        {
            using (ContextContainer.BeginScope())
            {
                return request(new ServiceHost());
            }
        }

        private static void Save<TRepository>(Action<TRepository> write)
        {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>())
            {
                write(ContextContainer.Current.Resolve<TRepository>());
                tran.Commit();
            }
        }
    }

    /// <summary>
    /// An installed payment add-in; it remembers the orders it was asked to take payment for.
    /// </summary>
    [Export(typeof(IPaymentMethod))]
    public class TestPaymentMethod : IPaymentMethod
    {
        public const string MethodName = "ServicesTestPay";
        public static readonly List<Tuple<int, string, string>> Payments = new List<Tuple<int, string, string>>();

        public string Name { get { return MethodName; } }

        public string HeadLine { get { return "Test payment"; } }

        public IPaymentMethodViews Views { get { return null; } }

        public string ThankYouPageUrl { get; set; }

        public void TryToPay(IOrder order, string currencyCode)
        {
            Payments.Add(Tuple.Create(order.Id, currencyCode, ThankYouPageUrl));
        }
    }
}
