/*
 * Maps an order row for LINQ to SQL and implements IOrder over it. The status is stored as a
 * number and cast to the OrderStatus enum on the interface. The customer has both a LINQ to SQL
 * association and an interface reference that queries the current scope's context by CustomerId.
 * The cart is reached only through the interface, by CartId. References are cached and queried
 * again when the cached object's Id stops matching the key. The order lines are loaded once,
 * together with their child rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.Order: an order with the addresses, totals and payment of the cart it was made
    /// from. PaymentName and ShippingId are kept as they were when ordered.
    /// </summary>
    [Table(Name = "dbo.Order")]
    [Export(typeof(IOrder))]
    public class Order : Entity, IOrder
    {
        private EntityRef<Customer> _Customer;

        /// <summary>
        /// Cache behind IOrder.Customer. It is reused only while its Id equals CustomerId.
        /// </summary>
        private ICustomer _Customer_For_Entity;

        /// <summary>
        /// Cache behind IOrder.Cart. It is reused only while its Id equals CartId.
        /// </summary>
        private ICart _Cart_For_Entity;

        /// <summary>
        /// Holds the order lines once they have been read or set. Null means they have not been
        /// loaded yet.
        /// </summary>
        private List<IOrderItem> _OrderItems;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        /// <summary>
        /// An order may have no cart. In that case IOrder.Cart returns null without running a
        /// query.
        /// </summary>
        [Column(DbType = "Int")]
        public int? CartId { get; set; }

        /// <summary>
        /// This column cannot be null, so setting IOrder.Customer or Customer to null stores 0
        /// here.
        /// </summary>
        [Column(DbType = "Int NOT NULL")]
        public int CustomerId { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime OrderDate { get; set; }

        /// <summary>
        /// The OrderStatus as its number.
        /// </summary>
        [Column(DbType = "Int NOT NULL")]
        public int OrderStatus { get; set; }

        [Column(DbType = "Bit NOT NULL")]
        public bool IsCompleted { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string FirstName { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string LastName { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string Address1 { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string Address2 { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string City { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string State { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string Postcode { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string Country { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string Phone { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string InvoiceFirstName { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string InvoiceLastName { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string InvoiceAddress1 { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string InvoiceAddress2 { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string InvoiceCity { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string InvoiceState { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string InvoicePostcode { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string InvoiceCountry { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string InvoicePhone { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string Coupon { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Remark { get; set; }

        [Column(DbType = "VarChar(255)")]
        public string PaymentName { get; set; }

        [Column(DbType = "Int")]
        public int? ShippingId { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string ShippingTrackingCode { get; set; }

        /// <summary>
        /// Money columns are Decimal(18,4), which allows up to 14 digits before the point and 4
        /// after it. For example, 12.3456 fits exactly.
        /// </summary>
        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal InsuredAmount { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal Discount { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal PaymentMethodCost { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal ShippingCost { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal SubTotal { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal Total { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal TotalDiscount { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal TotalTaxCost { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal TotalWeight { get; set; }

        Telnoren.Commerce.OrderStatus IOrder.OrderStatus
        {
            // This is a plain cast, so any stored number becomes an OrderStatus value whether or
            // not the enum names it.
            get { return (Telnoren.Commerce.OrderStatus)OrderStatus; }
            set { OrderStatus = (int)value; }
        }

        [Association(Name = "Customer_Order", Storage = "_Customer", ThisKey = "CustomerId", OtherKey = "Id", IsForeignKey = true)]
        public Customer Customer
        {
            get { return _Customer.Entity; }
            set
            {
                _Customer.Entity = value;
                CustomerId = value == null ? default(int) : value.Id;
            }
        }

        ICustomer IOrder.Customer
        {
            get
            {
                // Unlike Cart, there is no null-key shortcut here. With CustomerId 0 the query
                // still runs, and it gives null when no customer has Id 0.
                if (_Customer_For_Entity == null || _Customer_For_Entity.Id != CustomerId)
                {
                    _Customer_For_Entity = DataContext.Customers.Where(i => i.Id == this.CustomerId).FirstOrDefault();
                }
                return _Customer_For_Entity;
            }
            set
            {
                // The given object is kept as is. Its Id is copied into CustomerId now, and null
                // stores 0.
                _Customer_For_Entity = value;
                CustomerId = value == null ? default(int) : value.Id;
            }
        }

        ICart IOrder.Cart
        {
            get
            {
                if (CartId == null)
                {
                    return null;
                }
                // CartId is known to be non-null at this point, so this is a plain Id comparison.
                // For example, a cached cart 12 with CartId 12 is reused, and CartId 15 causes a
                // new query.
                if (_Cart_For_Entity == null || _Cart_For_Entity.Id != CartId)
                {
                    _Cart_For_Entity = DataContext.Carts.Where(i => i.Id == this.CartId).FirstOrDefault();
                }
                return _Cart_For_Entity;
            }
            set
            {
                _Cart_For_Entity = value;
                // Null clears CartId. Otherwise the cart's Id at this moment is copied.
                CartId = value == null ? default(int?) : value.Id;
            }
        }

        /// <summary>
        /// The order's lines, loaded on first read with their custom fields and variations, so
        /// that saving the stored order again (Put replaces those rows) keeps them. The setter
        /// replaces the list.
        /// </summary>
        List<IOrderItem> IOrder.OrderItems
        {
            get
            {
                if (_OrderItems == null)
                {
                    // Filtered by this order's Id, which is 0 before the order is inserted.
                    _OrderItems = DataContext.OrderItems.Where(i => i.OrderId == this.Id).ToList<IOrderItem>();
                    foreach (var item in _OrderItems)
                    {
                        // Count() is called only to make the collection load now. The number it
                        // returns is discarded.
                        item.OrderItemCustomFields.Count();
                        item.OrderItemVariations.Count();
                    }
                }
                return _OrderItems;
            }
            // The given list replaces the cache, and later reads return it without querying. Its
            // items are not checked against this order's Id.
            set { _OrderItems = value; }
        }
    }
}
