/*
 * Maps a product review row for LINQ to SQL and exports it through MEF as IProductReview. The row
 * holds three foreign keys, to the product, the order and the customer, and each is exposed twice.
 * One side is a mapped association over an EntityRef. The other is an interface property that
 * fetches the row through DataContext and caches it. The two sides share only the key column, so
 * setting one updates the key and the other side follows on its next read. The rating is stored as
 * a plain int and given out through the interface as StarLevel.
 */
using System;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.ProductReview: a customer's rating (StarLevel as its number) and remark on a
    /// product bought in an order; shown once IsPublished.
    /// </summary>
    [Table(Name = "dbo.ProductReview")]
    [Export(typeof(IProductReview))]
    public class ProductReview : Entity, IProductReview
    {
        private EntityRef<Product> _Product;

        private EntityRef<Order> _Order;

        private EntityRef<Customer> _Customer;

        /// <summary>
        /// Per-reference caches for the interface properties, each reused only while its Id equals
        /// the matching key column.
        /// </summary>
        private IProduct _Product_For_Entity;

        private IOrder _Order_For_Entity;

        private ICustomer _Customer_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProductId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int OrderId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int CustomerId { get; set; }

        /// <summary>
        /// Any int can be stored here, and the StarLevel cast in the interface does not check that
        /// the number names a defined member.
        /// </summary>
        [Column(DbType = "Int NOT NULL")]
        public int Rate { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Remark { get; set; }

        [Column(DbType = "Bit NOT NULL")]
        public bool IsPublished { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime CreateDate { get; set; }

        StarLevel IProductReview.Rate
        {
            // Plain enum casts both ways: a stored 4 reads as (StarLevel)4, and setting that value
            // writes 4 back.
            get { return (StarLevel)Rate; }
            set { Rate = (int)value; }
        }

        [Association(Name = "Product_ProductReview", Storage = "_Product", ThisKey = "ProductId", OtherKey = "Id", IsForeignKey = true)]
        public Product Product
        {
            get { return _Product.Entity; }
            set
            {
                _Product.Entity = value;
                ProductId = value == null ? default(int) : value.Id;
            }
        }

        [Association(Name = "Order_ProductReview", Storage = "_Order", ThisKey = "OrderId", OtherKey = "Id", IsForeignKey = true)]
        public Order Order
        {
            get { return _Order.Entity; }
            set
            {
                _Order.Entity = value;
                // Clearing the order stores 0 in OrderId, and the interface Order getter then
                // looks up order 0.
                OrderId = value == null ? default(int) : value.Id;
            }
        }

        [Association(Name = "Customer_ProductReview", Storage = "_Customer", ThisKey = "CustomerId", OtherKey = "Id", IsForeignKey = true)]
        public Customer Customer
        {
            get { return _Customer.Entity; }
            set
            {
                _Customer.Entity = value;
                CustomerId = value == null ? default(int) : value.Id;
            }
        }

        IProduct IProductReview.Product
        {
            get
            {
                // If no product has ProductId, FirstOrDefault gives null, the cache stays empty
                // and each read queries again.
                if (_Product_For_Entity == null || _Product_For_Entity.Id != ProductId)
                {
                    _Product_For_Entity = DataContext.Products.Where(i => i.Id == this.ProductId).FirstOrDefault();
                }
                return _Product_For_Entity;
            }
            set
            {
                _Product_For_Entity = value;
                ProductId = value == null ? default(int) : value.Id;
            }
        }

        IOrder IProductReview.Order
        {
            get
            {
                // A cached order is returned only while its Id still equals OrderId; otherwise the
                // order is fetched again by the current OrderId.
                if (_Order_For_Entity == null || _Order_For_Entity.Id != OrderId)
                {
                    _Order_For_Entity = DataContext.Orders.Where(i => i.Id == this.OrderId).FirstOrDefault();
                }
                return _Order_For_Entity;
            }
            set
            {
                _Order_For_Entity = value;
                OrderId = value == null ? default(int) : value.Id;
            }
        }

        ICustomer IProductReview.Customer
        {
            get
            {
                // Suppose the mapped Customer is set to customer 12 while customer 5 is cached
                // here. CustomerId becomes 12, the ids differ, and this reloads customer 12.
                if (_Customer_For_Entity == null || _Customer_For_Entity.Id != CustomerId)
                {
                    _Customer_For_Entity = DataContext.Customers.Where(i => i.Id == this.CustomerId).FirstOrDefault();
                }
                return _Customer_For_Entity;
            }
            set
            {
                _Customer_For_Entity = value;
                CustomerId = value == null ? default(int) : value.Id;
            }
        }
    }
}
