/*
 * Maps the dbo.ProductType table to a LINQ to SQL entity exported through MEF as IProductType,
 * with bit flags for which optional product fields apply. Three EntitySets hold the type's
 * products, attributes and brand links, and their attach and detach callbacks set or clear the
 * child's ProductType reference. Separately, the interface-facing members query through the
 * DataContext member by this type's Id. Products is a deferred query, while CustomFields and
 * Variations are lists loaded on first read and then cached. Both lists come from the same
 * ProductAttributes table, split by the EntityType column.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Telnoren.Commerce.ProductAttributes.Definition;

namespace Telnoren.Commerce.Repositories
{
    [Table(Name = "dbo.ProductType")]
    [Export(typeof(IProductType))]
    public class ProductType : Entity, IProductType, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// A single shared args instance with an empty name is used for every PropertyChanging, so
        /// listeners are not told which property is changing.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

        private int _Id;
        private string _Name;
        private string _SkuAlias;
        private bool _IsEnable;
        private bool _HasSummary;
        private bool _HasDescription;
        private bool _HasPackageSize;
        private bool _HasWeight;
        private EntitySet<Product> _Products;
        private EntitySet<ProductAttribute> _ProductAttributes;
        private EntitySet<BrandProductType> _BrandProductTypes;

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each access returns a fresh deferred query filtered by ProductTypeId; the Select only
        /// retypes each Product as IProduct.
        /// </summary>
        IQueryable<IProduct> IProductType.Products
        {
            get { return DataContext.Products.Where(i => i.ProductTypeId == this.Id).Select(i => i as IProduct); }
        }
        /// <summary>
        /// Null means not yet loaded; the getter fills it on first access and keeps it until it is
        /// set again.
        /// </summary>
        private List<ICustomField> _CustomFields;
        public List<ICustomField> CustomFields
        {
            get
            {
                // Loads on the first read only; assigning null makes the next read query again.
                if (_CustomFields == null)
                {
                    // The enum is cast to int for the EntityType comparison, and OfType keeps only
                    // elements that are ICustomField. ToList runs the query at once and the result
                    // is kept. For a new type still at Id 0, the first read caches the rows for
                    // ProductTypeId 0; once an insert assigns, say, Id 7, the list stays unchanged
                    // until the property is set to null. Rows added only to the ProductAttributes
                    // EntitySet and not yet submitted do not appear, since this reads the
                    // database.
                    _CustomFields = DataContext.ProductAttributes
                        .Where(i => i.EntityType == (int)ProductAttributeEntityType.CustomField 
                            && i.ProductTypeId == this.Id)
                        .OfType<ICustomField>()
                        .ToList();
                }
                return _CustomFields;
            }
            set
            {
                _CustomFields = value;
            }
        }

        private List<IVariation> _Variations;
        public List<IVariation> Variations
        {
            get
            {
                if (_Variations == null)
                {
                    // Same pattern as CustomFields, but for rows whose EntityType is Variation.
                    // The two lists are cached independently, so refreshing one leaves the other
                    // as loaded.
                    _Variations = DataContext.ProductAttributes
                        .Where(i => i.EntityType == (int)ProductAttributeEntityType.Variation 
                            && i.ProductTypeId == this.Id)
                        .OfType<IVariation>()
                        .ToList();
                }
                return _Variations;
            }
            set
            {
                _Variations = value;
            }
        }

        /// <summary>
        /// Each set gets its callback pair here. Adding a Product, ProductAttribute or
        /// BrandProductType to the matching collection points that child at this type, and removing
        /// it clears the reference.
        /// </summary>
        public ProductType()
        {
            _Products = new EntitySet<Product>(attach_Products, detach_Products);
            _ProductAttributes = new EntitySet<ProductAttribute>(attach_ProductAttributes, detach_ProductAttributes);
            _BrandProductTypes = new EntitySet<BrandProductType>(attach_BrandProductTypes, detach_BrandProductTypes);
        }

        /// <summary>
        /// Database-generated identity, copied back into _Id after insert by AutoSync.OnInsert; the
        /// cached lists above do not follow that change.
        /// </summary>
        [Column(Storage = "_Id", DbType = "Int NOT NULL IDENTITY",
            AutoSync = AutoSync.OnInsert, IsDbGenerated = true, IsPrimaryKey = true)]
        public int Id
        {
            get { return _Id; }
            set
            {
                // Nothing is written and no events are raised when the value is unchanged.
                if (_Id != value)
                {
                    SendPropertyChanging();
                    _Id = value;
                    SendPropertyChanged("Id");
                }
            }
        }

        [Column(Storage = "_Name", DbType = "NVarChar(100) NOT NULL", CanBeNull = false)]
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    SendPropertyChanging();
                    _Name = value;
                    SendPropertyChanged("Name");
                }
            }
        }

        [Column(Storage = "_SkuAlias", DbType = "NVarChar(100)")]
        public string SkuAlias
        {
            get { return _SkuAlias; }
            set
            {
                if (_SkuAlias != value)
                {
                    SendPropertyChanging();
                    _SkuAlias = value;
                    SendPropertyChanged("SkuAlias");
                }
            }
        }

        /// <summary>
        /// IsEnable and the Has* columns are NOT NULL bits, so each maps to a plain bool with no
        /// null state.
        /// </summary>
        [Column(Storage = "_IsEnable", DbType = "Bit NOT NULL")]
        public bool IsEnable
        {
            get { return _IsEnable; }
            set
            {
                if (_IsEnable != value)
                {
                    SendPropertyChanging();
                    _IsEnable = value;
                    SendPropertyChanged("IsEnable");
                }
            }
        }

        [Column(Storage = "_HasSummary", DbType = "Bit NOT NULL")]
        public bool HasSummary
        {
            get { return _HasSummary; }
            set
            {
                if (_HasSummary != value)
                {
                    SendPropertyChanging();
                    _HasSummary = value;
                    SendPropertyChanged("HasSummary");
                }
            }
        }

        [Column(Storage = "_HasDescription", DbType = "Bit NOT NULL")]
        public bool HasDescription
        {
            get { return _HasDescription; }
            set
            {
                if (_HasDescription != value)
                {
                    SendPropertyChanging();
                    _HasDescription = value;
                    SendPropertyChanged("HasDescription");
                }
            }
        }

        [Column(Storage = "_HasPackageSize", DbType = "Bit NOT NULL")]
        public bool HasPackageSize
        {
            get { return _HasPackageSize; }
            set
            {
                if (_HasPackageSize != value)
                {
                    SendPropertyChanging();
                    _HasPackageSize = value;
                    SendPropertyChanged("HasPackageSize");
                }
            }
        }

        [Column(Storage = "_HasWeight", DbType = "Bit NOT NULL")]
        public bool HasWeight
        {
            get { return _HasWeight; }
            set
            {
                if (_HasWeight != value)
                {
                    SendPropertyChanging();
                    _HasWeight = value;
                    SendPropertyChanged("HasWeight");
                }
            }
        }

        [Association(Name = "ProductType_Product", Storage = "_Products", ThisKey = "Id", OtherKey = "ProductTypeId")]
        public EntitySet<Product> Products
        {
            get { return _Products; }
            // Assign swaps the contents while keeping the set and its callbacks, so every item
            // added or removed passes through attach_Products or detach_Products.
            set { _Products.Assign(value); }
        }

        [Association(Name = "ProductType_ProductAttribute", Storage = "_ProductAttributes", ThisKey = "Id", OtherKey = "ProductTypeId")]
        public EntitySet<ProductAttribute> ProductAttributes
        {
            get { return _ProductAttributes; }
            set { _ProductAttributes.Assign(value); }
        }

        [Association(Name = "ProductType_BrandProductType", Storage = "_BrandProductTypes", ThisKey = "Id", OtherKey = "ProductTypeId")]
        public EntitySet<BrandProductType> BrandProductTypes
        {
            get { return _BrandProductTypes; }
            set { _BrandProductTypes.Assign(value); }
        }

        /// <summary>
        /// Called before any field write or child re-pointing, so a listener sees the entity before
        /// it changes.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void attach_Products(Product entity)
        {
            SendPropertyChanging();
            entity.ProductType = this;
        }

        private void detach_Products(Product entity)
        {
            SendPropertyChanging();
            entity.ProductType = null;
        }

        private void attach_ProductAttributes(ProductAttribute entity)
        {
            SendPropertyChanging();
            entity.ProductType = this;
        }

        private void detach_ProductAttributes(ProductAttribute entity)
        {
            SendPropertyChanging();
            entity.ProductType = null;
        }

        /// <summary>
        /// This callback sets only the ProductType side of the link row.
        /// </summary>
        private void attach_BrandProductTypes(BrandProductType entity)
        {
            SendPropertyChanging();
            entity.ProductType = this;
        }

        private void detach_BrandProductTypes(BrandProductType entity)
        {
            SendPropertyChanging();
            entity.ProductType = null;
        }
    }
}
