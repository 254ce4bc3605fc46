/*
 * Maps one promotion log row for LINQ to SQL and exports it through MEF as IPromotionLog. There
 * are no mapped associations here: order, order line, product and rule are plain key columns. Each
 * interface property fetches its row by key through DataContext, caches it in a private field and
 * refetches when the key changes. The order line and product keys are nullable, so an entry can
 * refer to the whole order only.
 */
using System.ComponentModel.Composition;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.PromotionLog: a discount a promotion rule gave on an order, or on one line of
    /// it.
    /// </summary>
    [Table(Name = "dbo.PromotionLog")]
    [Export(typeof(IPromotionLog))]
    public class PromotionLog : Entity, IPromotionLog
    {
        /// <summary>
        /// Caches behind the interface properties, each reused only while its Id equals the
        /// matching key column.
        /// </summary>
        private IOrder _Order;

        private IOrderItem _OrderItem;

        private IProduct _Product;

        private IPromotionRule _PromotionRule;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int OrderId { get; set; }

        /// <summary>
        /// Null when the discount is on the order as a whole; the interface getter then returns
        /// null without any query.
        /// </summary>
        [Column(DbType = "Int")]
        public int? OrderItemId { get; set; }

        [Column(DbType = "Int")]
        public int? ProductId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int PromotionRuleId { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal Discount { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Remark { get; set; }

        [Column(DbType = "NVarChar(256)")]
        public string UserName { get; set; }

        // The references below are looked up by their keys in the current data context.

        IOrder IPromotionLog.Order
        {
            get
            {
                if (_Order == null || _Order.Id != OrderId)
                {
                    _Order = DataContext.Orders.Where(i => i.Id == this.OrderId).FirstOrDefault();
                }
                return _Order;
            }
            set
            {
                _Order = value;
                OrderId = value == null ? default(int) : value.Id;
            }
        }

        IOrderItem IPromotionLog.OrderItem
        {
            get
            {
                // A null key returns before the cache check, so a stale cached item is not handed
                // out. The item is still kept, and it is reused if the same key is set again.
                if (OrderItemId == null)
                {
                    return null;
                }
                // Lifted int/int? comparison: with OrderItemId 8 and cached item 8 it is false, so
                // the cache is used.
                if (_OrderItem == null || _OrderItem.Id != OrderItemId)
                {
                    _OrderItem = DataContext.OrderItems.Where(i => i.Id == this.OrderItemId).FirstOrDefault();
                }
                return _OrderItem;
            }
            set
            {
                _OrderItem = value;
                // Clearing stores a null key, not 0, since this column allows null, unlike
                // OrderId.
                OrderItemId = value == null ? default(int?) : value.Id;
            }
        }

        IProduct IPromotionLog.Product
        {
            get
            {
                // Same rule as OrderItem: without a product key, nothing is queried and null is
                // returned.
                if (ProductId == null)
                {
                    return null;
                }
                if (_Product == null || _Product.Id != ProductId)
                {
                    _Product = DataContext.Products.Where(i => i.Id == this.ProductId).FirstOrDefault();
                }
                return _Product;
            }
            set
            {
                _Product = value;
                ProductId = value == null ? default(int?) : value.Id;
            }
        }

        IPromotionRule IPromotionLog.PromotionRule
        {
            get
            {
                // Refetched by PromotionRuleId when nothing is cached or the cached rule has
                // another Id.
                if (_PromotionRule == null || _PromotionRule.Id != PromotionRuleId)
                {
                    _PromotionRule = DataContext.PromotionRules.Where(i => i.Id == this.PromotionRuleId).FirstOrDefault();
                }
                return _PromotionRule;
            }
            set
            {
                _PromotionRule = value;
                PromotionRuleId = value == null ? default(int) : value.Id;
            }
        }
    }
}
