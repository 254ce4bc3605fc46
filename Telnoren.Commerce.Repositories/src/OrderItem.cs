/*
 * Maps an order line and its custom-field rows to their tables with LINQ to SQL, and gives
 * interface callers views of the related order, custom fields and variations. Related data comes
 * by two routes. The mapped Order and OrderItemVariations properties use storage that LINQ to SQL
 * fills. The IOrderItem members and OrderItemCustomFields query the inherited DataContext
 * themselves and keep the result in private fields. OrderId is the key that both Order setters
 * write and that the interface getter checks its cache against, while the list getters filter on
 * Id.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.OrderItem: one line of an order. ProductId and SaleItemId are kept as they
    /// were when ordered; the custom fields and variations are copied as name and value text.
    /// </summary>
    [Table(Name = "dbo.OrderItem")]
    [Export(typeof(IOrderItem))]
    public class OrderItem : Entity, IOrderItem
    {
        /// <summary>
        /// Storage named by the Order association; only the Order setter writes it, together with
        /// OrderId.
        /// </summary>
        private EntityRef<Order> _Order;

        /// <summary>
        /// Created at declaration, so the OrderItemVariations getter never returns null.
        /// </summary>
        private EntitySet<OrderItemVariation> _OrderItemVariations = new EntitySet<OrderItemVariation>();

        /// <summary>
        /// Cache behind IOrderItem.Order, separate from _Order; it is reused only while its Id
        /// equals OrderId.
        /// </summary>
        private IOrder _Order_For_Entity;

        /// <summary>
        /// Null until the first read of OrderItemCustomFields, and never reloaded after that.
        /// </summary>
        private List<IOrderItemCustomField> _OrderItemCustomFields;

        /// <summary>
        /// A new List built by ToList, so items added to it do not join the mapped EntitySet, and
        /// items added to the EntitySet do not appear here.
        /// </summary>
        private List<IOrderItemVariation> _OrderItemVariations_For_Entity;

        /// <summary>
        /// AutoSync copies the generated value back after insert; until then it is zero, and the
        /// list getters below would filter on that zero.
        /// </summary>
        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int OrderId { get; set; }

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

        /// <summary>
        /// The setter writes only the reference and the key; it adds nothing to the order's
        /// collections and raises no change events.
        /// </summary>
        [Association(Name = "Order_OrderItem", Storage = "_Order", ThisKey = "OrderId", OtherKey = "Id", IsForeignKey = true)]
        public Order Order
        {
            get { return _Order.Entity; }
            set
            {
                _Order.Entity = value;
                // Example: an order with Id 42 sets OrderId to 42; null sets it to 0.
                OrderId = value == null ? default(int) : value.Id;
            }
        }

        [Association(Name = "OrderItem_OrderItemVariation", Storage = "_OrderItemVariations", ThisKey = "Id", OtherKey = "OrderItemId")]
        public EntitySet<OrderItemVariation> OrderItemVariations
        {
            get { return _OrderItemVariations; }
            // EntitySet.Assign copies the given items into the existing set, so the field keeps
            // its instance.
            set { _OrderItemVariations.Assign(value); }
        }

        IOrder IOrderItem.Order
        {
            get
            {
                // Example: the cache holds order 7 and OrderId was changed to 9, so the query
                // runs; a missing order leaves null cached, and the next read queries again.
                if (_Order_For_Entity == null || _Order_For_Entity.Id != OrderId)
                {
                    _Order_For_Entity = DataContext.Orders.Where(i => i.Id == this.OrderId).FirstOrDefault();
                }
                return _Order_For_Entity;
            }
            set
            {
                _Order_For_Entity = value;
                // The given object is cached as it is, without a query; OrderId follows its Id, or
                // becomes 0 for null.
                OrderId = value == null ? default(int) : value.Id;
            }
        }

        /// <summary>
        /// Loaded from the stored rows on first read and kept, so callers can add to it.
        /// </summary>
        public List<IOrderItemCustomField> OrderItemCustomFields
        {
            get
            {
                if (_OrderItemCustomFields == null)
                {
                    // Filters on the current Id; rows added to the returned list are not inserted
                    // by this getter.
                    _OrderItemCustomFields = DataContext.OrderItemCustomFields.Where(i => i.OrderItemId == this.Id).ToList<IOrderItemCustomField>();
                }
                return _OrderItemCustomFields;
            }
        }

        List<IOrderItemVariation> IOrderItem.OrderItemVariations
        {
            get
            {
                if (_OrderItemVariations_For_Entity == null)
                {
                    // Same load-once rule as OrderItemCustomFields, filtered on Id.
                    _OrderItemVariations_For_Entity = DataContext.OrderItemVariations.Where(i => i.OrderItemId == this.Id).ToList<IOrderItemVariation>();
                }
                return _OrderItemVariations_For_Entity;
            }
        }
    }

    /// <summary>
    /// Row of dbo.OrderItemCustomField: a custom field of the product as it was when ordered.
    /// </summary>
    [Table(Name = "dbo.OrderItemCustomField")]
    [Export(typeof(IOrderItemCustomField))]
    public class OrderItemCustomField : IOrderItemCustomField
    {
        private EntityRef<OrderItem> _OrderItem;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int OrderItemId { get; set; }

        [Column(DbType = "NVarChar(500) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Column(DbType = "NVarChar(1500)")]
        public string Value { get; set; }

        [Association(Name = "OrderItem_OrderItemCustomField", Storage = "_OrderItem", ThisKey = "OrderItemId", OtherKey = "Id", IsForeignKey = true)]
        public OrderItem OrderItem
        {
            get { return _OrderItem.Entity; }
            set
            {
                _OrderItem.Entity = value;
                OrderItemId = value == null ? default(int) : value.Id;
            }
        }
    }
}
