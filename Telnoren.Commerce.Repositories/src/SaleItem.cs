/*
 * Maps a sale item row for LINQ to SQL and exports it through MEF as ISaleItem. Its product is a
 * mapped association plus an interface property that fetches the product through DataContext, and
 * ProductId is the only state they share. Its variation values also exist twice. One is the mapped
 * EntitySet, filled and tracked by LINQ to SQL. The other is the interface list, a separate list
 * queried once through DataContext and then kept.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.SaleItem: one sellable variant of a product (SKU, prices, stock), told apart by
    /// its variation values. DeliveryDays 0 means the shop's default.
    /// </summary>
    [Table(Name = "dbo.SaleItem")]
    [Export(typeof(ISaleItem))]
    public class SaleItem : Entity, ISaleItem
    {
        private EntityRef<Product> _Product;

        /// <summary>
        /// Created with the object so the mapped collection is never null; the setter copies into
        /// this set with Assign instead of replacing it.
        /// </summary>
        private EntitySet<ProductVariation> _ProductVariations = new EntitySet<ProductVariation>();

        private IProduct _Product_For_Entity;

        /// <summary>
        /// Separate from _ProductVariations: items added to one do not appear in the other.
        /// </summary>
        private List<IProductVariation> _ProductVariations_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProductId { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string SKU { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal PurchasePrice { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal RetailPrice { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int Stock { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int DeliveryDays { get; set; }

        [Association(Name = "Product_SaleItem", Storage = "_Product", ThisKey = "ProductId", OtherKey = "Id", IsForeignKey = true)]
        public Product Product
        {
            get { return _Product.Entity; }
            set
            {
                _Product.Entity = value;
                // Clearing the product stores 0 in ProductId, since the key is a non-nullable int.
                ProductId = value == null ? default(int) : value.Id;
            }
        }

        [Association(Name = "SaleItem_ProductVariation", Storage = "_ProductVariations", ThisKey = "Id", OtherKey = "SaleItemId")]
        public EntitySet<ProductVariation> ProductVariations
        {
            get { return _ProductVariations; }
            set { _ProductVariations.Assign(value); }
        }

        IProduct ISaleItem.Product
        {
            get
            {
                // The cached product is reused only while its Id equals ProductId; after the
                // mapped Product is set to another product, this reloads by the new key.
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

        /// <summary>
        /// Loaded from the stored variation values on first read; the setter replaces the list.
        /// </summary>
        List<IProductVariation> ISaleItem.ProductVariations
        {
            get
            {
                // Unlike the single references, this list is loaded once and not refreshed when Id
                // changes. A list read while Id is still 0 before insert keeps the rows found for
                // SaleItemId 0.
                if (_ProductVariations_For_Entity == null)
                {
                    _ProductVariations_For_Entity = DataContext.ProductVariations.Where(i => i.SaleItemId == this.Id).ToList<IProductVariation>();
                }
                return _ProductVariations_For_Entity;
            }
            // Assigning null here makes the next read query DataContext again.
            set { _ProductVariations_For_Entity = value; }
        }
    }
}
