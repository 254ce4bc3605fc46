using System;
using System.Linq;
using Telnoren.Commerce;
using Telnoren.Commerce.Tests;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// A catalogue of its own, made through the shop's behaviours and repositories in this process
    /// (the storefront has no pages for it): a brand; the categories root > child > leaf; in the
    /// leaf and the brand the product "{Token} teapot" (of a type without attributes) with one sale
    /// item at 10.00, 1.5 kg; a shipping method at 5.00 (up to 10 kg) and an enabled payment
    /// method with a surcharge of 2.00 (no payment add-in of that name is installed). All names
    /// carry a token no other data holds.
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
            var typeName = Shop.ProductType(false);
            Shop.Scope(host =>
            {
                var brand = Shop.New<IBrand>();
                brand.Name = Token + " brand";
                brand.ProductTypes = new IProductType[0].AsQueryable();
                Telnoren.Commerce.Contexts.Brands.EditorBehavior.Post(host, brand);
                // The brand and categories are read back for their Ids.
                brand = Telnoren.Commerce.Contexts.Brands.VistorBehavior.QueryBrands(host).Single(i => i.Name == brand.Name);
                BrandId = brand.Id;

                ICategory parent = null;
                foreach (var name in new[] { "root", "child", "leaf" })
                {
                    var category = Shop.New<ICategory>();
                    category.Name = Token + " " + name;
                    category.Parent = parent;
                    Telnoren.Commerce.Contexts.Categories.EditorBehavior.Post(host, category);
                    parent = Telnoren.Commerce.Contexts.Categories.VistorBehavior.QueryCategories(host).Single(i => i.Name == category.Name);
                }
                LeafCategoryId = parent.Id;

                ProductId = Shop.Product(Shop.FindProductType(host, typeName), ProductName, brand, parent, null, null, Tuple.Create("", 10m));
                SaleItemId = Shop.FindProduct(host, ProductId).SaleItems.Single().Id;
            });
            ShippingId = Shop.Shipping();
            PaymentName = Shop.Payment(Token + "pay");
        }

        public static string Unique(string prefix)
        {
            return Shop.Unique(prefix);
        }

        /// <summary>
        /// What the shop's staff does in the admin area: moves an order on to the status.
        /// </summary>
        public static void ChangeOrderStatus(int orderId, OrderStatus status)
        {
            Shop.Scope(host =>
            {
                var order = Shop.New<IOrder>();
                order.Id = orderId;
                OrderCommand.ChangeStatus(order, status);
            });
        }
    }
}
