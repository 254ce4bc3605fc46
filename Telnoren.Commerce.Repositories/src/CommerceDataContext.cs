/*
 * Gives LINQ to SQL access to the shop database. Each property returns the Table of one mapped
 * class, and the Table and Column attributes on that class name the table and columns it reads and
 * writes. Queries built on these tables run as SQL on the given connection when they are
 * enumerated. Inserts and deletes made through the tables are written together by SubmitChanges.
 * The entity classes reach the current scope's instance through Entity.DataContext, so their lazy
 * lookups query these same tables.
 */
using System.Data;
using System.Data.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// The shop's tables, mapped by the attributes of the entity classes.
    /// </summary>
    public class CommerceDataContext : DataContext
    {
        /// <summary>
        /// The connection is used as passed in. With this constructor the mapping is read from the
        /// attributes on the entity classes, so each class listed below must carry a Table
        /// attribute.
        /// </summary>
        public CommerceDataContext(IDbConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Each property calls GetTable on every read and stores nothing itself. Code that reads
        /// the same property twice is still querying the same table of the same context, so queries
        /// and changes from both reads go through one context and one connection.
        /// </summary>
        public Table<Address> Addresses { get { return GetTable<Address>(); } }
        public Table<Administrator> Administrators { get { return GetTable<Administrator>(); } }
        public Table<BrandProductType> BrandProductTypes { get { return GetTable<BrandProductType>(); } }
        public Table<Brand> Brands { get { return GetTable<Brand>(); } }
        public Table<CartItem> CartItems { get { return GetTable<CartItem>(); } }
        public Table<Cart> Carts { get { return GetTable<Cart>(); } }
        public Table<Category> Categories { get { return GetTable<Category>(); } }
        /// <summary>
        /// The link table between categories and products. Its rows are keyed by CategoryId and
        /// ProductId together, so each pair occurs at most once. Product.Categories relies on this
        /// when it lists each category only once for a product.
        /// </summary>
        public Table<CategoryProduct> CategoryProducts { get { return GetTable<CategoryProduct>(); } }
        public Table<Country> Countries { get { return GetTable<Country>(); } }
        public Table<Customer> Customers { get { return GetTable<Customer>(); } }
        public Table<ImageSize> ImageSizes { get { return GetTable<ImageSize>(); } }
        public Table<OrderItemCustomField> OrderItemCustomFields { get { return GetTable<OrderItemCustomField>(); } }
        public Table<OrderItemVariation> OrderItemVariations { get { return GetTable<OrderItemVariation>(); } }
        public Table<OrderItem> OrderItems { get { return GetTable<OrderItem>(); } }
        public Table<Order> Orders { get { return GetTable<Order>(); } }
        public Table<Payment> Payments { get { return GetTable<Payment>(); } }
        public Table<ProductAttribute> ProductAttributes { get { return GetTable<ProductAttribute>(); } }
        public Table<ProductCustomField> ProductCustomFields { get { return GetTable<ProductCustomField>(); } }
        public Table<ProductImage> ProductImages { get { return GetTable<ProductImage>(); } }
        public Table<ProductQuestion> ProductQuestions { get { return GetTable<ProductQuestion>(); } }
        public Table<ProductReview> ProductReviews { get { return GetTable<ProductReview>(); } }
        public Table<ProductType> ProductTypes { get { return GetTable<ProductType>(); } }
        public Table<ProductVariation> ProductVariations { get { return GetTable<ProductVariation>(); } }
        public Table<Product> Products { get { return GetTable<Product>(); } }
        public Table<PromotionExclusiveRule> PromotionExclusiveRules { get { return GetTable<PromotionExclusiveRule>(); } }
        public Table<PromotionLog> PromotionLogs { get { return GetTable<PromotionLog>(); } }
        public Table<PromotionRule> PromotionRules { get { return GetTable<PromotionRule>(); } }
        public Table<SaleItem> SaleItems { get { return GetTable<SaleItem>(); } }
        public Table<ShippingCostRule> ShippingCostRules { get { return GetTable<ShippingCostRule>(); } }
        public Table<Shipping> Shippings { get { return GetTable<Shipping>(); } }
        public Table<ShopSetting> ShopSettings { get { return GetTable<ShopSetting>(); } }
        public Table<SubTax> SubTaxes { get { return GetTable<SubTax>(); } }
        public Table<SupportReply> SupportReplies { get { return GetTable<SupportReply>(); } }
        public Table<SupportTicket> SupportTickets { get { return GetTable<SupportTicket>(); } }
        public Table<Tax> Taxes { get { return GetTable<Tax>(); } }
        public Table<ValidationRule> ValidationRules { get { return GetTable<ValidationRule>(); } }
    }
}
