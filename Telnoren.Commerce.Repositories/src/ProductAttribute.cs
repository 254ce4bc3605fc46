/*
 * Maps rows of the dbo.ProductAttribute table to tracked LINQ to SQL objects, and exports the
 * class through MEF as both ICustomField and IVariation, so one table backs both kinds of
 * attribute. The public mapped properties follow the usual change-notice pattern. They include
 * EntitySet collections for validation rules, custom fields and variations, and an EntityRef to
 * the owning product type. Explicit IProductAttribute members expose friendlier forms, each cached
 * in a private field: the product type looked up by id, the data format as an enum, the validation
 * rules as a list and the selections split into lines. Those caches fill on first read and refresh
 * only as each getter's condition allows, so direct writes to the columns do not always show
 * through them.
 */
using Telnoren.Commerce.AddIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Web;

namespace Telnoren.Commerce.Repositories
{
    [Table(Name = "dbo.ProductAttribute")]
    [Export(typeof(ICustomField))]
    [Export(typeof(IVariation))]
    public class ProductAttribute : Entity, INotifyPropertyChanging, INotifyPropertyChanged, ICustomField, IVariation, IProductAttribute
    {
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private int _Id;

        private int _EntityType;

        private string _Name;

        private int _Sequence;

        private int _ProductTypeId;

        private int _DataFormat;

        private string _Selections;

        private string _DefaultValues;

        private string _WebControlName;

        private EntitySet<ValidationRule> _ValidationRules;

        private EntitySet<ProductCustomField> _ProductCustomFields;

        private EntitySet<ProductVariation> _ProductVariations;

        /// <summary>
        /// Holds the mapped product type once loaded or assigned; while it holds one, ProductTypeId
        /// can no longer be set directly.
        /// </summary>
        private EntityRef<ProductType> _ProductType;

        /// <summary>
        /// On first read this loads the product type by ProductTypeId and then caches it, until
        /// ProductTypeId changes.
        /// </summary>
        IProductType IProductAttribute.ProductType
        {
            get
            {
                // Reloads when nothing is cached or the cache belongs to another type: with type 3
                // cached and ProductTypeId changed to 5, the next read queries for 5. A lookup
                // that finds nothing leaves the cache null, so every later read queries again.
                if (this._ProductType_For_Entity == null || this._ProductType_For_Entity.Id != this.ProductTypeId)
                {
                    this._ProductType_For_Entity = DataContext.ProductTypes.Where(i => i.Id == this.ProductTypeId).FirstOrDefault();
                }
                return this._ProductType_For_Entity;
            }
            set
            {
                // Once the mapped ProductType reference is loaded or assigned, the key changes
                // through it (the ProductTypeId setter would throw
                // ForeignKeyReferenceAlreadyHasValueException).
                if (this._ProductType.HasLoadedOrAssignedValue)
                    this.ProductType = DataContext.ProductTypes.Where(i => i.Id == value.Id).FirstOrDefault();
                else
                    this.ProductTypeId = value.Id;
                // The cache takes the caller's object, not the entity found by the lookup, so
                // later reads return it for as long as its Id matches ProductTypeId.
                this._ProductType_For_Entity = value;
            }
        }
        /// <summary>
        /// Cache behind IProductAttribute.ProductType, checked against ProductTypeId on every read.
        /// </summary>
        private IProductType _ProductType_For_Entity;

        DataFormat IProductAttribute.DataFormat
        {
            get
            {
                // Filled once from the int column. Setting the public DataFormat property
                // afterwards does not clear it, so this getter keeps returning the enum it first
                // read or last received through the interface setter.
                if (this._DataFormat_For_Entity == null)
                {
                    this._DataFormat_For_Entity = (DataFormat)this.DataFormat;
                }
                return this._DataFormat_For_Entity.Value;
            }
            set
            {
                // Both the cache and the column are updated, so the two agree after a write
                // through the interface.
                this._DataFormat_For_Entity = value;
                this.DataFormat = (int)value;
            }
        }
        private DataFormat? _DataFormat_For_Entity = null;

        public IWebControl WebControl
        {
            get
            {
                // Takes the objects from ObjectContainer.CreateInstances and keeps the first whose
                // Name equals WebControlName. If none matches, the result is null and the search
                // repeats on the next read; a later direct change to WebControlName does not clear
                // a found control.
                if (this._WebControl == null)
                {
                    this._WebControl = Telnoren.IoC.ObjectContainer.CreateInstances<IWebControl>()
                        .Where(i => i.Name == this.WebControlName).FirstOrDefault();
                }
                return this._WebControl;
            }
            set
            {
                // Needs a non-null control, since its Name is copied into the WebControlName
                // column that the getter matches on.
                this._WebControl = value;
                this.WebControlName = value.Name;
            }
        }

        private IWebControl _WebControl;

        List<IValidationRule> IProductAttribute.ValidationRules
        {
            get
            {
                if (this._ValidationRules_For_Entity == null)
                {
                    // Loaded once from the rules whose ProductAttributeId equals Id, so rules
                    // added afterwards are not picked up; before insert, Id is still 0 and the
                    // query runs with that.
                    this._ValidationRules_For_Entity = DataContext.ValidationRules.Where(i => i.ProductAttributeId == this.Id).OfType<IValidationRule>().ToList();
                }
                return this._ValidationRules_For_Entity;
            }
            set
            {
                // Replaces only the cached list; neither the mapped ValidationRules set nor the
                // database is changed.
                this._ValidationRules_For_Entity = value;
            }
        }
        private List<IValidationRule> _ValidationRules_For_Entity = null;

        public ProductAttribute()
        {
            this._ValidationRules = new EntitySet<ValidationRule>(new Action<ValidationRule>(this.attach_ValidationRules), new Action<ValidationRule>(this.detach_ValidationRules));
            this._ProductCustomFields = new EntitySet<ProductCustomField>(new Action<ProductCustomField>(this.attach_ProductCustomFields), new Action<ProductCustomField>(this.detach_ProductCustomFields));
            this._ProductVariations = new EntitySet<ProductVariation>(new Action<ProductVariation>(this.attach_ProductVariations), new Action<ProductVariation>(this.detach_ProductVariations));
            // An empty EntityRef reports HasLoadedOrAssignedValue as false, which lets
            // ProductTypeId be set directly until a ProductType is loaded or assigned.
            this._ProductType = default(EntityRef<ProductType>);
        }
        
        /// <summary>
        /// Generated by the database on insert; AutoSync.OnInsert copies the new identity back into
        /// this property after the insert.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EntityType", DbType="Int NOT NULL")]
        public int EntityType
        {
            get
            {
                return this._EntityType;
            }
            set
            {
                if ((this._EntityType != value))
                {
                    this.SendPropertyChanging();
                    this._EntityType = value;
                    this.SendPropertyChanged("EntityType");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(150) NOT NULL", CanBeNull=false)]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if ((this._Name != value))
                {
                    this.SendPropertyChanging();
                    this._Name = value;
                    this.SendPropertyChanged("Name");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Sequence", DbType="Int NOT NULL")]
        public int Sequence
        {
            get
            {
                return this._Sequence;
            }
            set
            {
                if ((this._Sequence != value))
                {
                    this.SendPropertyChanging();
                    this._Sequence = value;
                    this.SendPropertyChanged("Sequence");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProductTypeId", DbType="Int NOT NULL")]
        public int ProductTypeId
        {
            get
            {
                return this._ProductTypeId;
            }
            set
            {
                if ((this._ProductTypeId != value))
                {
                    // Once the reference holds a type, the key must change through the ProductType
                    // property, which keeps the two in step.
                    if (this._ProductType.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._ProductTypeId = value;
                    this.SendPropertyChanged("ProductTypeId");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DataFormat", DbType="Int NOT NULL")]
        public int DataFormat
        {
            get
            {
                return this._DataFormat;
            }
            set
            {
                if ((this._DataFormat != value))
                {
                    this.SendPropertyChanging();
                    this._DataFormat = value;
                    this.SendPropertyChanged("DataFormat");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Selections", DbType="NVarChar(2000)")]
        public string Selections
        {
            get
            {
                return this._Selections;
            }
            set
            {
                if ((this._Selections != value))
                {
                    this.SendPropertyChanging();
                    this._Selections = value;
                    this.SendPropertyChanged("Selections");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DefaultValues", DbType="NVarChar(100)")]
        public string DefaultValues
        {
            get
            {
                return this._DefaultValues;
            }
            set
            {
                if ((this._DefaultValues != value))
                {
                    this.SendPropertyChanging();
                    this._DefaultValues = value;
                    this.SendPropertyChanged("DefaultValues");
                }
            }
        }
        
        /// <summary>
        /// NOT NULL, and the WebControl getter looks controls up by this name.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_WebControlName", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
        public string WebControlName
        {
            get
            {
                return this._WebControlName;
            }
            set
            {
                if ((this._WebControlName != value))
                {
                    this.SendPropertyChanging();
                    this._WebControlName = value;
                    this.SendPropertyChanged("WebControlName");
                }
            }
        }
        
        /// <summary>
        /// Children are matched on ProductAttributeId; the two associations below match on
        /// CustomFieldId and VariationId instead, each against this Id.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="ProductAttribute_ValidationRule", Storage="_ValidationRules", ThisKey="Id", OtherKey="ProductAttributeId")]
        public EntitySet<ValidationRule> ValidationRules
        {
            get
            {
                return this._ValidationRules;
            }
            set
            {
                this._ValidationRules.Assign(value);
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="ProductAttribute_ProductCustomField", Storage="_ProductCustomFields", ThisKey="Id", OtherKey="CustomFieldId")]
        public EntitySet<ProductCustomField> ProductCustomFields
        {
            get
            {
                return this._ProductCustomFields;
            }
            set
            {
                this._ProductCustomFields.Assign(value);
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="ProductAttribute_ProductVariation", Storage="_ProductVariations", ThisKey="Id", OtherKey="VariationId")]
        public EntitySet<ProductVariation> ProductVariations
        {
            get
            {
                return this._ProductVariations;
            }
            set
            {
                this._ProductVariations.Assign(value);
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="ProductType_ProductAttribute", Storage="_ProductType", ThisKey="ProductTypeId", OtherKey="Id", IsForeignKey=true)]
        public ProductType ProductType
        {
            get
            {
                return this._ProductType.Entity;
            }
            set
            {
                ProductType previousValue = this._ProductType.Entity;
                // Also runs when the value is unchanged but nothing has been loaded or assigned
                // yet, so a first assignment, even of null, marks the reference as assigned.
                if (((previousValue != value) 
                            || (this._ProductType.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    // Unlinks from the old type: the reference is cleared first, then this
                    // attribute is taken out of the old type's ProductAttributes.
                    if ((previousValue != null))
                    {
                        this._ProductType.Entity = null;
                        previousValue.ProductAttributes.Remove(this);
                    }
                    this._ProductType.Entity = value;
                    if ((value != null))
                    {
                        value.ProductAttributes.Add(this);
                        // Writes the key field directly, because the ProductTypeId setter would
                        // throw now that the reference holds a value.
                        this._ProductTypeId = value.Id;
                    }
                    else
                    {
                        // With no type, the key falls back to 0.
                        this._ProductTypeId = default(int);
                    }
                    this.SendPropertyChanged("ProductType");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Passes the shared empty-name args for every property, since this notice only says that
        /// the object is about to change.
        /// </summary>
        protected virtual void SendPropertyChanging() 
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        protected virtual void SendPropertyChanged(String propertyName) 
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Each attach callback points the child's ProductAttribute at this object, and each detach
        /// callback sets it to null.
        /// </summary>
        private void attach_ValidationRules(ValidationRule entity)
        {
            this.SendPropertyChanging();
            entity.ProductAttribute = this;
        }

        private void detach_ValidationRules(ValidationRule entity)
        {
            this.SendPropertyChanging();
            entity.ProductAttribute = null;
        }
        
        private void attach_ProductCustomFields(ProductCustomField entity)
        {
            this.SendPropertyChanging();
            entity.ProductAttribute = this;
        }

        private void detach_ProductCustomFields(ProductCustomField entity)
        {
            this.SendPropertyChanging();
            entity.ProductAttribute = null;
        }
        
        private void attach_ProductVariations(ProductVariation entity)
        {
            this.SendPropertyChanging();
            entity.ProductAttribute = this;
        }

        private void detach_ProductVariations(ProductVariation entity)
        {
            this.SendPropertyChanging();
            entity.ProductAttribute = null;
        }

        /// <summary>
        /// Returns an unexecuted query rather than a cached list, so each enumeration reads the
        /// database afresh.
        /// </summary>
        System.Linq.IQueryable<IProductCustomField> ICustomField.ProductCustomFields
        {
            get
            {
                return DataContext.ProductCustomFields.Where(i => i.CustomFieldId == this.Id);
            }
        }

        /// <summary>
        /// Works like the custom-field query above, but filters on VariationId instead.
        /// </summary>
        System.Linq.IQueryable<IProductVariation> IVariation.ProductVariations
        {
            get
            {
                return DataContext.ProductVariations.Where(i => i.VariationId == this.Id);
            }
        }

        List<string> IProductAttribute.Selections
        {
            get
            {
                // Built on first read by splitting the stored text into lines, and a null column
                // gives an empty list. For example, "Red\r\nBlue" gives [Red, Blue], and "Red\n"
                // gives only [Red] because no line follows the last break.
                if (this._Selections_For_IProductAttribute == null)
                {
                    var selections = new List<string>();
                    using (var reader = new System.IO.StringReader(this.Selections ?? String.Empty))
                    {
                        var line = reader.ReadLine();
                        while (line != null)
                        {
                            selections.Add(line);
                            line = reader.ReadLine();
                        }
                    }
                    // Setting the Selections column directly later does not clear this list, so
                    // this getter keeps returning it.
                    this._Selections_For_IProductAttribute = selections;
                }
                return this._Selections_For_IProductAttribute;
            }
            set
            {
                // Keeps the caller's list as the cache, so later edits to that list show here but
                // do not reach the column until the setter runs again.
                this._Selections_For_IProductAttribute = value;
                if (value == null)
                {
                    this.Selections = null;
                }
                else
                {
                    // Joins with Environment.NewLine. A trailing empty entry is lost when the text
                    // is split again: [a, ""] is stored as "a" plus one break and read back as
                    // [a].
                    this.Selections = String.Join(Environment.NewLine, value.ToArray());
                }
            }
        }
        private List<string> _Selections_For_IProductAttribute;
    }
}
