/*
 * Maps one product's value for one custom field and implements IProductCustomField over it. The
 * value can be stored as text, a number or a date, in three nullable columns; nothing here chooses
 * among them. The product and the field can be reached two ways. One is through LINQ to SQL
 * associations. The other is through interface members that query the current scope's context by
 * ProductId and CustomFieldId, caching the result while its Id still matches the column.
 */
using System;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.ProductCustomField: the value a product has for one custom field of its product
    /// type.
    /// </summary>
    [Table(Name = "dbo.ProductCustomField")]
    [Export(typeof(IProductCustomField))]
    public class ProductCustomField : Entity, IProductCustomField
    {
        private EntityRef<Product> _Product;

        private EntityRef<ProductAttribute> _CustomField;

        /// <summary>
        /// Cache behind IProductCustomField.Product. It is reused only while its Id equals
        /// ProductId.
        /// </summary>
        private IProduct _Product_For_Entity;

        /// <summary>
        /// Cache behind IProductCustomField.CustomField. It is reused only while its Id equals
        /// CustomFieldId.
        /// </summary>
        private ICustomField _CustomField_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ProductId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int CustomFieldId { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Value { get; set; }

        /// <summary>
        /// Decimal(18,4) allows up to 14 digits before the point and 4 after it. For example,
        /// 1234.5678 fits.
        /// </summary>
        [Column(DbType = "Decimal(18,4)")]
        public decimal? NumberValue { get; set; }

        [Column(DbType = "DateTime")]
        public DateTime? DateTimeValue { get; set; }

        [Association(Name = "Product_ProductCustomField", Storage = "_Product", ThisKey = "ProductId", OtherKey = "Id", IsForeignKey = true)]
        public Product Product
        {
            get { return _Product.Entity; }
            set
            {
                _Product.Entity = value;
                ProductId = value == null ? default(int) : value.Id;
            }
        }

        /// <summary>
        /// The custom field (a product attribute) this value is for.
        /// </summary>
        [Association(Name = "ProductAttribute_ProductCustomField", Storage = "_CustomField", ThisKey = "CustomFieldId", OtherKey = "Id", IsForeignKey = true)]
        public ProductAttribute CustomField
        {
            get { return _CustomField.Entity; }
            set
            {
                _CustomField.Entity = value;
                CustomFieldId = value == null ? default(int) : value.Id;
            }
        }

        /// <summary>
        /// The same reference as CustomField, under the name the attribute's own set uses.
        /// </summary>
        public ProductAttribute ProductAttribute
        {
            // Both names go through CustomField, so setting either one updates the same reference
            // and CustomFieldId.
            get { return CustomField; }
            set { CustomField = value; }
        }

        IProduct IProductCustomField.Product
        {
            get
            {
                // For example, ProductId 8 with a cached product 8 returns the cache. After
                // ProductId changes, the product with the new Id is queried.
                if (_Product_For_Entity == null || _Product_For_Entity.Id != ProductId)
                {
                    _Product_For_Entity = DataContext.Products.Where(i => i.Id == this.ProductId).FirstOrDefault();
                }
                return _Product_For_Entity;
            }
            set
            {
                _Product_For_Entity = value;
                // Null stores 0. Otherwise the product's Id is copied once, at the moment of the
                // set.
                ProductId = value == null ? default(int) : value.Id;
            }
        }

        ICustomField IProductCustomField.CustomField
        {
            get
            {
                if (_CustomField_For_Entity == null || _CustomField_For_Entity.Id != CustomFieldId)
                {
                    // The field is looked up in the ProductAttributes table, so each ICustomField
                    // returned here is a ProductAttribute row.
                    _CustomField_For_Entity = DataContext.ProductAttributes.Where(i => i.Id == this.CustomFieldId).FirstOrDefault();
                }
                return _CustomField_For_Entity;
            }
            set
            {
                _CustomField_For_Entity = value;
                // Null stores 0. The given object is kept without being reloaded.
                CustomFieldId = value == null ? default(int) : value.Id;
            }
        }
    }
}
