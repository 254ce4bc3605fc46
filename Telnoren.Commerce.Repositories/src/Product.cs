/*
 * Maps a product row for LINQ to SQL and implements IProduct over it. The public associations are
 * filled by LINQ to SQL. The IProduct members instead look rows up in the current scope's context
 * by key. Brand, type and tax are cached and queried again when the cached Id stops matching the
 * column. Custom fields, sale items, images and categories are loaded as lists once and then kept.
 * Questions and reviews are returned as new queries each time. Tax is reached only through TaxId,
 * with no LINQ to SQL association.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.Product: a product of a product type, sold as one or more sale items, with its
    /// custom field values, images and category links.
    /// </summary>
    [Table(Name = "dbo.Product")]
    [Export(typeof(IProduct))]
    public class Product : Entity, IProduct
    {
        private EntityRef<Brand> _Brand;

        private EntityRef<ProductType> _ProductType;

        private EntitySet<SaleItem> _SaleItems = new EntitySet<SaleItem>();

        private EntitySet<ProductImage> _ProductImages = new EntitySet<ProductImage>();

        private EntitySet<ProductCustomField> _ProductCustomFields = new EntitySet<ProductCustomField>();

        private EntitySet<ProductQuestion> _ProductQuestions = new EntitySet<ProductQuestion>();

        private EntitySet<ProductReview> _ProductReviews = new EntitySet<ProductReview>();

        /// <summary>
        /// Caches for the IProduct references. Each is reused only while its Id equals the matching
        /// key column.
        /// </summary>
        private IBrand _Brand_For_Entity;

        private IProductType _ProductType_For_Entity;

        private ITax _Tax_For_Entity;

        /// <summary>
        /// The list caches. Null means not loaded yet; an empty list counts as a loaded result and
        /// is not queried again.
        /// </summary>
        private List<IProductCustomField> _ProductCustomFields_For_Entity;

        private List<ISaleItem> _SaleItems_For_Entity;

        private List<IProductImage> _ProductImages_For_Entity;

        private List<ICategory> _Categories;

        /// <summary>
        /// The database generates this value on insert. Until then it is 0, so the list queries
        /// below filter on ProductId 0.
        /// </summary>
        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(255) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Summary { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Description { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string PackageSize { get; set; }

        /// <summary>
        /// Nullable, so a product may have no weight. Values have four decimal places, for example
        /// 1.2500.
        /// </summary>
        [Column(DbType = "Decimal(18,4)")]
        public decimal? Weight { get; set; }

        [Column(DbType = "Int")]
        public int? BrandId { get; set; }

        /// <summary>
        /// This column cannot be null, so IProduct.ProductType has no null-key shortcut and setting
        /// it to null stores 0.
        /// </summary>
        [Column(DbType = "Int NOT NULL")]
        public int ProductTypeId { get; set; }

        /// <summary>
        /// Nullable. IProduct.Tax returns null without a query while this is null.
        /// </summary>
        [Column(DbType = "Int")]
        public int? TaxId { get; set; }

        [Association(Name = "Brand_Product", Storage = "_Brand", ThisKey = "BrandId", OtherKey = "Id", IsForeignKey = true)]
        public Brand Brand
        {
            get { return _Brand.Entity; }
            set
            {
                _Brand.Entity = value;
                BrandId = value == null ? default(int?) : value.Id;
            }
        }

        [Association(Name = "ProductType_Product", Storage = "_ProductType", ThisKey = "ProductTypeId", OtherKey = "Id", IsForeignKey = true)]
        public ProductType ProductType
        {
            get { return _ProductType.Entity; }
            set
            {
                _ProductType.Entity = value;
                ProductTypeId = value == null ? default(int) : value.Id;
            }
        }

        [Association(Name = "Product_SaleItem", Storage = "_SaleItems", ThisKey = "Id", OtherKey = "ProductId")]
        public EntitySet<SaleItem> SaleItems
        {
            get { return _SaleItems; }
            // Assign replaces the set's contents with the given entities and keeps the same set
            // object.
            set { _SaleItems.Assign(value); }
        }

        [Association(Name = "Product_ProductImage", Storage = "_ProductImages", ThisKey = "Id", OtherKey = "ProductId")]
        public EntitySet<ProductImage> ProductImages
        {
            get { return _ProductImages; }
            set { _ProductImages.Assign(value); }
        }

        [Association(Name = "Product_ProductCustomField", Storage = "_ProductCustomFields", ThisKey = "Id", OtherKey = "ProductId")]
        public EntitySet<ProductCustomField> ProductCustomFields
        {
            get { return _ProductCustomFields; }
            set { _ProductCustomFields.Assign(value); }
        }

        [Association(Name = "Product_ProductQuestion", Storage = "_ProductQuestions", ThisKey = "Id", OtherKey = "ProductId")]
        public EntitySet<ProductQuestion> ProductQuestions
        {
            get { return _ProductQuestions; }
            set { _ProductQuestions.Assign(value); }
        }

        [Association(Name = "Product_ProductReview", Storage = "_ProductReviews", ThisKey = "Id", OtherKey = "ProductId")]
        public EntitySet<ProductReview> ProductReviews
        {
            get { return _ProductReviews; }
            set { _ProductReviews.Assign(value); }
        }

        // The references and lists below are looked up by key in the current data context on
        // first read; their setters keep the given value (the lists as given).

        IBrand IProduct.Brand
        {
            get
            {
                // No brand Id means no brand, so null is returned without a query.
                if (BrandId == null)
                {
                    return null;
                }
                // For example, BrandId 4 with a cached brand 4 returns the cache. After BrandId
                // changes to 9, brand 9 is queried. A lookup that finds nothing leaves null, so it
                // is retried on every read.
                if (_Brand_For_Entity == null || _Brand_For_Entity.Id != BrandId)
                {
                    _Brand_For_Entity = DataContext.Brands.Where(i => i.Id == this.BrandId).FirstOrDefault();
                }
                return _Brand_For_Entity;
            }
            set
            {
                _Brand_For_Entity = value;
                // Null clears BrandId. Otherwise the brand's Id is copied at this moment.
                BrandId = value == null ? default(int?) : value.Id;
            }
        }

        IProductType IProduct.ProductType
        {
            get
            {
                // For example, ProductTypeId 3 with a cached type 3 skips the query. With
                // ProductTypeId 0, from an unset or null type, the query still runs.
                if (_ProductType_For_Entity == null || _ProductType_For_Entity.Id != ProductTypeId)
                {
                    _ProductType_For_Entity = DataContext.ProductTypes.Where(i => i.Id == this.ProductTypeId).FirstOrDefault();
                }
                return _ProductType_For_Entity;
            }
            set
            {
                _ProductType_For_Entity = value;
                ProductTypeId = value == null ? default(int) : value.Id;
            }
        }

        ITax IProduct.Tax
        {
            get
            {
                if (TaxId == null)
                {
                    return null;
                }
                // The same cache rule as Brand applies, keyed on TaxId.
                if (_Tax_For_Entity == null || _Tax_For_Entity.Id != TaxId)
                {
                    _Tax_For_Entity = DataContext.Taxes.Where(i => i.Id == this.TaxId).FirstOrDefault();
                }
                return _Tax_For_Entity;
            }
            set
            {
                _Tax_For_Entity = value;
                TaxId = value == null ? default(int?) : value.Id;
            }
        }

        List<IProductCustomField> IProduct.ProductCustomFields
        {
            get
            {
                if (_ProductCustomFields_For_Entity == null)
                {
                    // Filtered by this product's Id only. Each value's field is resolved later
                    // through IProductCustomField.CustomField.
                    _ProductCustomFields_For_Entity = DataContext.ProductCustomFields.Where(i => i.ProductId == this.Id).ToList<IProductCustomField>();
                }
                return _ProductCustomFields_For_Entity;
            }
            // The given list replaces the cache, and later reads return it without querying.
            set { _ProductCustomFields_For_Entity = value; }
        }

        List<ISaleItem> IProduct.SaleItems
        {
            get
            {
                if (_SaleItems_For_Entity == null)
                {
                    // The list is loaded once and then kept. Sale items saved later for this
                    // product do not appear until the setter replaces it.
                    _SaleItems_For_Entity = DataContext.SaleItems.Where(i => i.ProductId == this.Id).ToList<ISaleItem>();
                }
                return _SaleItems_For_Entity;
            }
            set { _SaleItems_For_Entity = value; }
        }

        List<IProductImage> IProduct.ProductImages
        {
            get
            {
                if (_ProductImages_For_Entity == null)
                {
                    _ProductImages_For_Entity = DataContext.ProductImages.Where(i => i.ProductId == this.Id).ToList<IProductImage>();
                }
                return _ProductImages_For_Entity;
            }
            set { _ProductImages_For_Entity = value; }
        }

        /// <summary>
        /// The categories the product is listed in (through dbo.CategoryProduct).
        /// </summary>
        public List<ICategory> Categories
        {
            get
            {
                if (_Categories == null)
                {
                    // One query joins the link rows to their categories. Because the link table is
                    // keyed by the category and product pair, each category appears once. ToList
                    // casts each Category to ICategory.
                    _Categories = DataContext.CategoryProducts.Where(i => i.ProductId == this.Id).Select(i => i.Category).ToList<ICategory>();
                }
                return _Categories;
            }
            // The given list replaces the cache, and later reads return it without querying.
            set { _Categories = value; }
        }

        IQueryable<IProductQuestion> IProduct.ProductQuestions
        {
            // Nothing is cached here. A new query on the current context runs each time the result
            // is enumerated.
            get { return DataContext.ProductQuestions.Where(i => i.ProductId == this.Id); }
        }

        IQueryable<IProductReview> IProduct.ProductReviews
        {
            get { return DataContext.ProductReviews.Where(i => i.ProductId == this.Id); }
        }
    }
}
