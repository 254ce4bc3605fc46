using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Telnoren.Commerce.AddIn;
using Telnoren.Domain;
using Telnoren.IoC;
using Xunit;

namespace Telnoren.Commerce.Tests
{
    /// <summary>
    /// Builds what a test needs through the shop's own behaviours and repositories, each call in
    /// its own scope (as one web request), under names no other test uses. Shared by the test
    /// projects (linked into each).
    /// </summary>
    public static class Shop
    {
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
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

        /// <summary>
        /// Runs a repository call the way the behaviours do: in a committed transaction.
        /// </summary>
        public static void Save<TRepository>(Action<TRepository> write)
        {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>())
            {
                write(ContextContainer.Current.Resolve<TRepository>());
                tran.Commit();
            }
        }

        /// <summary>
        /// The requests of the action run as this signed-in user.
        /// </summary>
        public static void SignedIn(string userName, Action action)
        {
            var previous = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(userName), new string[0]);
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentPrincipal = previous;
            }
        }

        public static ICountry Us(ServiceHost host)
        {
            return Contexts.Countries.VistorBehavior.QueryCountries(host).Single(i => i.CountryCode == "US");
        }

        public static string Customer(string name = null)
        {
            name = name ?? Unique("cust");
            Scope(host =>
            {
                var customer = New<ICustomer>();
                customer.UserName = name;
                customer.FirstName = "Ann";
                customer.MailAddress = name + "@example.com";
                customer.Country = Us(host);
                Contexts.Customers.EditorBehavior.Post(host, customer, "Secret.1");
            });
            return name;
        }

        public static ICustomer FindCustomer(ServiceHost host, string name)
        {
            return Contexts.Customers.VistorBehavior.QueryCustomers(host).Single(i => i.UserName == name);
        }

        public static IProductAttribute Attribute(IProductAttribute attribute, string name, params string[] selections)
        {
            attribute.Name = name;
            attribute.DataFormat = DataFormat.Text;
            attribute.Selections = selections.ToList();
            attribute.WebControl = new Control();
            var rule = New<IValidationRule>();
            rule.Validator = new Required();
            rule.ErrorMessage = name + " is required";
            rule.Parameters = new List<ValidatorParameter> { new ValidatorParameter { Name = "Length", Value = "20" } };
            attribute.ValidationRules = new List<IValidationRule> { rule };
            return attribute;
        }

        /// <summary>
        /// A product type with the custom field Material and the variation Size, or with no
        /// attributes.
        /// </summary>
        public static string ProductType(bool attributes = true)
        {
            var name = Unique("type");
            Scope(host =>
            {
                var type = New<IProductType>();
                type.Name = name;
                type.IsEnable = true;
                type.HasWeight = true;
                type.CustomFields = attributes ? new List<ICustomField> { (ICustomField)Attribute(New<ICustomField>(), "Material") } : new List<ICustomField>();
                type.Variations = attributes ? new List<IVariation> { (IVariation)Attribute(New<IVariation>(), "Size", "S", "M") } : new List<IVariation>();
                Save<IProductTypeRepository>(repo => repo.Post(type));
            });
            return name;
        }

        public static IProductType FindProductType(ServiceHost host, string name)
        {
            return Contexts.ProductTypes.VistorBehavior.QueryProductTypes(host).Single(i => i.Name == name);
        }

        /// <summary>
        /// A product of the type, sold as size M at 10.00 and size S at 12.00, taxed by the given
        /// tax. Gives the product's Id.
        /// </summary>
        public static int Product(string typeName, int? taxId = null, IBrand brand = null, ICategory category = null)
        {
            return Scope(host => Product(FindProductType(host, typeName), Unique("product"), brand, category, taxId, null,
                Tuple.Create("M", 10m), Tuple.Create("S", 12m)));
        }

        /// <summary>
        /// A product of the type, 1.5 kg, made of wool (if the type has the custom field), with the
        /// image (not as cover) if one is given, and a sale item for each size (of the variation,
        /// if the type has it) at its price. Gives the product's Id.
        /// </summary>
        public static int Product(IProductType type, string name, IBrand brand, ICategory category, int? taxId, string image, params Tuple<string, decimal>[] sizes)
        {
            var product = New<IProduct>();
            product.Name = name;
            product.ProductType = type;
            product.Brand = brand;
            product.Weight = 1.5m;
            if (taxId.HasValue)
            {
                product.Tax = FindTax(taxId.Value);
            }
            product.ProductCustomFields = type.CustomFields.Select(i =>
            {
                var field = New<IProductCustomField>();
                field.CustomField = i;
                field.Value = "Wool";
                return field;
            }).ToList();
            product.SaleItems = sizes.Select(i => SaleItem(type, i.Item1, i.Item2)).ToList();
            product.ProductImages = new List<IProductImage>();
            if (image != null)
            {
                var productImage = New<IProductImage>();
                productImage.Name = image;
                productImage.CoverImage = false;
                product.ProductImages.Add(productImage);
            }
            product.Categories = category == null ? new List<ICategory>() : new List<ICategory> { category };
            Save<IProductRepository>(repo => repo.Post(product));
            return product.Id;
        }

        private static ITax FindTax(int taxId)
        {
            return ContextContainer.Current.Resolve<ITaxRepository>().Taxes.Single(i => i.Id == taxId);
        }

        private static ISaleItem SaleItem(IProductType type, string size, decimal price)
        {
            var item = New<ISaleItem>();
            item.SKU = Unique("sku");
            item.RetailPrice = price;
            item.PurchasePrice = price / 2;
            item.Stock = 5;
            item.ProductVariations = type.Variations.Select(i =>
            {
                var variation = New<IProductVariation>();
                variation.Variation = i;
                variation.Value = size;
                return variation;
            }).ToList();
            return item;
        }

        public static IProduct FindProduct(ServiceHost host, int id)
        {
            return Contexts.Products.VistorBehavior.QueryProducts(host).Single(i => i.Id == id);
        }

        /// <summary>
        /// A tax of 10%, 20% in California.
        /// </summary>
        public static int Tax()
        {
            return Scope(host =>
            {
                var tax = New<ITax>();
                tax.Name = Unique("tax");
                tax.Percent = 10;
                var california = New<ISubTax>();
                california.Country = Us(host);
                california.State = "CA";
                california.Percent = 20;
                tax.SubTaxes = new List<ISubTax> { california };
                Save<ITaxRepository>(repo => repo.Post(tax));
                Assert.NotEqual(0, california.Id);
                return tax.Id;
            });
        }

        /// <summary>
        /// A shipping method charging 5.00 up to 10 kg and 9.00 up to 50 kg. Gives its Id.
        /// </summary>
        public static int Shipping()
        {
            return Scope(host =>
            {
                var shipping = New<IShipping>();
                shipping.Name = Unique("ship");
                shipping.ShippingCostRules = new List<IShippingCostRule> { Rule(0, 10, 5), Rule(10.001m, 50, 9) };
                Contexts.Shippings.EditorBehavior.Post(host, shipping);
                return shipping.Id;
            });
        }

        private static IShippingCostRule Rule(decimal from, decimal to, decimal cost)
        {
            var rule = New<IShippingCostRule>();
            rule.From = from;
            rule.To = to;
            rule.Cost = cost;
            return rule;
        }

        /// <summary>
        /// A payment method with a surcharge (2.00 unless given). Gives its name.
        /// </summary>
        public static string Payment(string name = null, bool enabled = true, decimal surcharge = 2)
        {
            name = name ?? Unique("pay");
            Scope(host =>
            {
                var payment = New<IPayment>();
                payment.MethodName = name;
                payment.HeadLine = "Pay on delivery";
                payment.AmountChange = surcharge;
                payment.PercentChange = 0;
                payment.IsEnable = enabled;
                Contexts.Payments.EditorBehavior.Post(host, payment);
            });
            return name;
        }

        /// <summary>
        /// Adds a line of the product's sale item of the given size to the cart, as the cart
        /// service does.
        /// </summary>
        public static ICartItem AddLine(ServiceHost host, ICart cart, int productId, string size, int quantity)
        {
            var product = FindProduct(host, productId);
            var saleItem = product.SaleItems.Single(i => i.ProductVariations.Single().Value == size);
            var item = New<ICartItem>();
            item.Product = product;
            item.SaleItem = saleItem;
            item.ProductName = product.Name;
            item.SKU = saleItem.SKU;
            item.UnitPrice = saleItem.RetailPrice;
            item.Quantity = quantity;
            cart.CartItems.Add(item);
            return item;
        }

        public static ICart FindCart(ServiceHost host, int id)
        {
            return Contexts.Carts.VistorBehavior.QueryCarts(host).Single(i => i.Id == id);
        }

        private class Control : IWebControl
        {
            public string Name { get { return "TextBox"; } }

            public List<DataFormat> DataFormats { get { return new List<DataFormat> { DataFormat.Text }; } }
        }

        private class Required : IValidator
        {
            public string Name { get { return "Required"; } }

            public bool Validate(string value, List<ValidatorParameter> args) { return !string.IsNullOrEmpty(value); }

            public List<ValidatorParameter> GetParameters() { return new List<ValidatorParameter>(); }
        }
    }

    /// <summary>
    /// An installed payment add-in, named after the test assembly (so that each test project has
    /// its own); it remembers the orders it was asked to take payment for.
    /// </summary>
    [Export(typeof(IPaymentMethod))]
    public class TestPaymentMethod : IPaymentMethod
    {
        public static readonly string MethodName = typeof(TestPaymentMethod).Assembly.GetName().Name;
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
