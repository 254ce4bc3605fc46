using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce;
using Telnoren.Domain;
using Telnoren.IoC;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// A catalogue of its own, made through the shop's behaviours and repositories in this process
    /// (the storefront has no pages for it): a brand; the categories root > child > leaf; in the
    /// leaf and the brand the product "{Token} teapot" with one sale item at 10.00, 1 kg; a shipping
    /// method at 5.00 and an enabled payment method with a surcharge of 2.00 (no payment add-in of
    /// that name is installed). All names carry a token no other data holds.
    /// </summary>
    public class Catalog
    {
        public readonly string Token = Unique("t");
        public int BrandId, LeafCategoryId, ProductId, SaleItemId, ShippingId;
        public string PaymentName;

        public string ProductName
        {
            get { return Token + " teapot"; }
        }

        public Catalog()
        {
            using (ContextContainer.BeginScope())
            {
                var host = new ServiceHost();
                var type = New<IProductType>();
                type.Name = Token + " type";
                type.IsEnable = true;
                type.CustomFields = new List<ICustomField>();
                type.Variations = new List<IVariation>();
                Save<IProductTypeRepository>(repo => repo.Post(type));
                // The product type, brand and categories are read back for their Ids.
                type = Telnoren.Commerce.Contexts.ProductTypes.VistorBehavior.QueryProductTypes(host).Single(i => i.Name == type.Name);

                var brand = New<IBrand>();
                brand.Name = Token + " brand";
                brand.ProductTypes = new IProductType[0].AsQueryable();
                Telnoren.Commerce.Contexts.Brands.EditorBehavior.Post(host, brand);
                brand = Telnoren.Commerce.Contexts.Brands.VistorBehavior.QueryBrands(host).Single(i => i.Name == brand.Name);
                BrandId = brand.Id;

                ICategory parent = null;
                foreach (var name in new[] { "root", "child", "leaf" })
                {
                    var category = New<ICategory>();
                    category.Name = Token + " " + name;
                    category.Parent = parent;
                    Telnoren.Commerce.Contexts.Categories.EditorBehavior.Post(host, category);
                    parent = Telnoren.Commerce.Contexts.Categories.VistorBehavior.QueryCategories(host).Single(i => i.Name == category.Name);
                }
                LeafCategoryId = parent.Id;

                var saleItem = New<ISaleItem>();
                saleItem.SKU = Token + "-sku";
                saleItem.RetailPrice = 10m;
                saleItem.PurchasePrice = 5m;
                saleItem.Stock = 5;
                saleItem.ProductVariations = new List<IProductVariation>();
                var product = New<IProduct>();
                product.Name = ProductName;
                product.ProductType = type;
                product.Brand = brand;
                product.Weight = 1m;
                product.ProductCustomFields = new List<IProductCustomField>();
                product.SaleItems = new List<ISaleItem> { saleItem };
                product.ProductImages = new List<IProductImage>();
                product.Categories = new List<ICategory> { parent };
                Save<IProductRepository>(repo => repo.Post(product));
                ProductId = product.Id;
                SaleItemId = Telnoren.Commerce.Contexts.Products.VistorBehavior.QueryProducts(host).Single(i => i.Id == ProductId).SaleItems.Single().Id;

                var shipping = New<IShipping>();
                shipping.Name = Token + " post";
                var rule = New<IShippingCostRule>();
                rule.From = 0;
                rule.To = 1000;
                rule.Cost = 5;
                shipping.ShippingCostRules = new List<IShippingCostRule> { rule };
                Telnoren.Commerce.Contexts.Shippings.EditorBehavior.Post(host, shipping);
                ShippingId = shipping.Id;

                var payment = New<IPayment>();
                payment.MethodName = PaymentName = Token + "pay";
                payment.HeadLine = "Pay on delivery";
                payment.AmountChange = 2;
                payment.PercentChange = 0;
                payment.IsEnable = true;
                Telnoren.Commerce.Contexts.Payments.EditorBehavior.Post(host, payment);
            }
        }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// What the shop's staff does in the admin area: moves an order on to the status.
        /// </summary>
        public static void ChangeOrderStatus(int orderId, OrderStatus status)
        {
            using (ContextContainer.BeginScope())
            {
                var order = New<IOrder>();
                order.Id = orderId;
                OrderCommand.ChangeStatus(order, status);
            }
        }

        private static T New<T>()
        {
            return ObjectContainer.CreateInstance<T>();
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
}
