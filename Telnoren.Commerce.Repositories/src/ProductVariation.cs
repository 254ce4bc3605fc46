/*
 * Maps one variation value of a sale item for LINQ to SQL and exports it through MEF as
 * IProductVariation. The value can sit in a text column, a nullable four-place decimal or a
 * nullable date. The row links to its sale item and to the product attribute that defines the
 * variation. That attribute is reachable as Variation, as its plain alias ProductAttribute, and as
 * IVariation through the interface. The interface side fetches it by VariationId through
 * DataContext and caches it.
 */
using System;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.ProductVariation: the value a sale item has for one variation of its product
    /// type.
    /// </summary>
    [Table(Name = "dbo.ProductVariation")]
    [Export(typeof(IProductVariation))]
    public class ProductVariation : Entity, IProductVariation
    {
        private EntityRef<SaleItem> _SaleItem;

        /// <summary>
        /// Storage for the Variation association; the ProductAttribute alias has no storage of its
        /// own.
        /// </summary>
        private EntityRef<ProductAttribute> _Variation;

        /// <summary>
        /// Cache for the interface Variation only, checked against VariationId before reuse.
        /// </summary>
        private IVariation _Variation_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int SaleItemId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int VariationId { get; set; }

        [Column(DbType = "NVarChar(500)")]
        public string Value { get; set; }

        [Column(DbType = "Decimal(18,4)")]
        public decimal? NumberValue { get; set; }

        [Column(DbType = "DateTime")]
        public DateTime? DateTimeValue { get; set; }

        [Association(Name = "SaleItem_ProductVariation", Storage = "_SaleItem", ThisKey = "SaleItemId", OtherKey = "Id", IsForeignKey = true)]
        public SaleItem SaleItem
        {
            get { return _SaleItem.Entity; }
            set
            {
                _SaleItem.Entity = value;
                // Clearing the sale item stores 0 in SaleItemId, since the key is a non-nullable
                // int.
                SaleItemId = value == null ? default(int) : value.Id;
            }
        }

        /// <summary>
        /// The variation (a product attribute) this value is for.
        /// </summary>
        [Association(Name = "ProductAttribute_ProductVariation", Storage = "_Variation", ThisKey = "VariationId", OtherKey = "Id", IsForeignKey = true)]
        public ProductAttribute Variation
        {
            get { return _Variation.Entity; }
            set
            {
                _Variation.Entity = value;
                VariationId = value == null ? default(int) : value.Id;
            }
        }

        /// <summary>
        /// The same reference as Variation, under the name the attribute's own set uses.
        /// </summary>
        public ProductAttribute ProductAttribute
        {
            // This property has no Association attribute, so it is not mapped separately. Reads
            // and writes go through Variation, so setting it also updates VariationId.
            get { return Variation; }
            set { Variation = value; }
        }

        IVariation IProductVariation.Variation
        {
            get
            {
                // Refetched when VariationId no longer equals the cached Id, for example after
                // Variation or ProductAttribute was set to another attribute.
                if (_Variation_For_Entity == null || _Variation_For_Entity.Id != VariationId)
                {
                    _Variation_For_Entity = DataContext.ProductAttributes.Where(i => i.Id == this.VariationId).FirstOrDefault();
                }
                return _Variation_For_Entity;
            }
            set
            {
                _Variation_For_Entity = value;
                VariationId = value == null ? default(int) : value.Id;
            }
        }
    }
}
