/*
 * Maps dbo.Cart and dbo.CartItem for LINQ to SQL and exports both through MEF as ICart and
 * ICartItem. The interface-typed relations (customer, payment, shipping, product, sale item) are
 * resolved lazily. Each getter queries the Entity base's DataContext by the stored key and caches
 * the object. It queries again only when the cached object's key no longer matches the column.
 * Each setter stores the object and writes its key, so the column follows the last assignment.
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
    /// Row of dbo.Cart: a visitor's cart with the chosen addresses, shipping and payment, and the
    /// totals the Calculator worked out. Country and InvoiceCountry hold country names.
    /// </summary>
    [Table(Name = "dbo.Cart")]
    [Export(typeof(ICart))]
    public class Cart : Entity, ICart
    {
        /// <summary>
        /// Backs the mapped Customer association; the interface Customer keeps its own cache
        /// instead.
        /// </summary>
        private EntityRef<Customer> _Customer;

        private ICustomer _Customer_For_Entity;

        /// <summary>
        /// Keyed by PaymentName rather than an id; the match is on the payment's MethodName.
        /// </summary>
        private IPayment _Payment_For_Entity;

        private IShipping _Shipping_For_Entity;

        /// <summary>
        /// Null until ICart.CartItems is first read, then the same list for the lifetime of this
        /// object.
        /// </summary>
        private List<ICartItem> _CartItems;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Nullable; with no customer linked, both Customer properties return null.
        /// </summary>
        [Column(DbType = "Int")]
        public int? CustomerId { get; set; }

        [Column(DbType = "Bit NOT NULL")]
        public bool IsOrdered { get; set; }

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

        [Column(DbType = "Bit NOT NULL")]
        public bool UseInvoiceAddress { get; set; }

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

        /// <summary>
        /// The money columns are Decimal(18,4), so stored values keep four decimal places.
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

        [Association(Name = "Customer_Cart", Storage = "_Customer", ThisKey = "CustomerId", OtherKey = "Id", IsForeignKey = true)]
        public Customer Customer
        {
            get { return _Customer.Entity; }
            set
            {
                _Customer.Entity = value;
                // Null clears CustomerId. Otherwise the customer's Id is copied, which is 0 if
                // that customer has not been inserted yet.
                CustomerId = value == null ? default(int?) : value.Id;
            }
        }

        ICustomer ICart.Customer
        {
            get
            {
                if (CustomerId == null)
                {
                    return null;
                }
                // The cache is reused only while its Id equals CustomerId; a cached customer 5
                // with CustomerId now 7 forces a new query. No matching row leaves the cache null,
                // so the next read queries again.
                if (_Customer_For_Entity == null || _Customer_For_Entity.Id != CustomerId)
                {
                    _Customer_For_Entity = DataContext.Customers.Where(i => i.Id == this.CustomerId).FirstOrDefault();
                }
                return _Customer_For_Entity;
            }
            set
            {
                _Customer_For_Entity = value;
                CustomerId = value == null ? default(int?) : value.Id;
            }
        }

        /// <summary>
        /// The payment of PaymentName (the payment's MethodName).
        /// </summary>
        IPayment ICart.Payment
        {
            get
            {
                if (PaymentName == null)
                {
                    return null;
                }
                // Reused while MethodName still equals PaymentName under C#'s ordinal,
                // case-sensitive comparison; otherwise the first payment with that name is
                // fetched.
                if (_Payment_For_Entity == null || _Payment_For_Entity.MethodName != PaymentName)
                {
                    _Payment_For_Entity = DataContext.Payments.Where(i => i.MethodName == this.PaymentName).FirstOrDefault();
                }
                return _Payment_For_Entity;
            }
            set
            {
                _Payment_For_Entity = value;
                PaymentName = value == null ? null : value.MethodName;
            }
        }

        IShipping ICart.Shipping
        {
            get
            {
                if (ShippingId == null)
                {
                    return null;
                }
                // Same caching rule as Customer, keyed by ShippingId.
                if (_Shipping_For_Entity == null || _Shipping_For_Entity.Id != ShippingId)
                {
                    _Shipping_For_Entity = DataContext.Shippings.Where(i => i.Id == this.ShippingId).FirstOrDefault();
                }
                return _Shipping_For_Entity;
            }
            set
            {
                _Shipping_For_Entity = value;
                ShippingId = value == null ? default(int?) : value.Id;
            }
        }

        /// <summary>
        /// The cart's lines, loaded on first read and then kept: callers add and remove lines on
        /// this list and save them with Put.
        /// </summary>
        List<ICartItem> ICart.CartItems
        {
            get
            {
                if (_CartItems == null)
                {
                    // Queried once by the cart's Id. Later reads return this same list even if
                    // rows change in the database, so in-memory additions and removals are visible
                    // to every caller of this object.
                    _CartItems = DataContext.CartItems.Where(i => i.CartId == this.Id).ToList<ICartItem>();
                }
                return _CartItems;
            }
        }
    }

    /// <summary>
    /// Row of dbo.CartItem: one sale item in a cart, with its quantity, unit price and totals.
    /// </summary>
    [Table(Name = "dbo.CartItem")]
    [Export(typeof(ICartItem))]
    public class CartItem : Entity, ICartItem
    {
        /// <summary>
        /// Backs the mapped Cart association resolved from CartId.
        /// </summary>
        private EntityRef<Cart> _Cart;

        private IProduct _Product_For_Entity;

        private ISaleItem _SaleItem_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int CartId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProductId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int SaleItemId { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string ProductName { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string SKU { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int Quantity { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal UnitPrice { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal Discount { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal SubTotal { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal TaxCost { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal Total { get; set; }

        [Association(Name = "Cart_CartItem", Storage = "_Cart", ThisKey = "CartId", OtherKey = "Id", IsForeignKey = true)]
        public Cart Cart
        {
            get { return _Cart.Entity; }
            set
            {
                _Cart.Entity = value;
                CartId = value == null ? default(int) : value.Id;
            }
        }

        IProduct ICartItem.Product
        {
            get
            {
                // ProductId is a non-nullable int, so there is no null-key shortcut and even 0 is
                // queried. An id with no product gives null, and the next read queries again.
                if (_Product_For_Entity == null || _Product_For_Entity.Id != ProductId)
                {
                    _Product_For_Entity = DataContext.Products.Where(i => i.Id == this.ProductId).FirstOrDefault();
                }
                return _Product_For_Entity;
            }
            set
            {
                _Product_For_Entity = value;
                // Assigning null sets ProductId to 0 rather than clearing it.
                ProductId = value == null ? default(int) : value.Id;
            }
        }

        ISaleItem ICartItem.SaleItem
        {
            get
            {
                // Same caching rule as Product, keyed by SaleItemId.
                if (_SaleItem_For_Entity == null || _SaleItem_For_Entity.Id != SaleItemId)
                {
                    _SaleItem_For_Entity = DataContext.SaleItems.Where(i => i.Id == this.SaleItemId).FirstOrDefault();
                }
                return _SaleItem_For_Entity;
            }
            set
            {
                _SaleItem_For_Entity = value;
                SaleItemId = value == null ? default(int) : value.Id;
            }
        }
    }
}
