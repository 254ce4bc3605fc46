/*
 * Maps the dbo.Brand table to a LINQ to SQL entity through Table, Column and Association
 * attributes, and exports it through MEF as IBrand. Each mapped setter raises PropertyChanging
 * before writing its field and PropertyChanged after, and does so only when the value differs. Two
 * EntitySets hold the brand's products and brand-to-product-type links, and their callbacks keep
 * each child's Brand reference in step. The IBrand members instead build queries through the
 * DataContext member, filtered on this brand's Id.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    [Export(typeof(IBrand))]
    [Table(Name = "dbo.Brand")]
    public class Brand : Entity, IBrand, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared instance with an empty property name is raised for every PropertyChanging, so
        /// nothing is allocated per change, and listeners are not told which property is about to
        /// change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

        private int _Id;
        private string _Name;
        private string _Description;
        private string _Logo;
        private EntitySet<Product> _Products;
        private EntitySet<BrandProductType> _BrandProductTypes;

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Explicit IBrand implementation: each access returns a fresh deferred query, filtered by
        /// BrandId, that goes through the DataContext rather than the Products EntitySet below.
        /// </summary>
        IQueryable<IProduct> IBrand.Products
        {
            get { return DataContext.Products.Where(i => i.BrandId == this.Id); }
        }

        /// <summary>
        /// Caches the query, not its results: the IQueryable is built once and runs again each time
        /// it is enumerated. Assigning null makes the next get rebuild it.
        /// </summary>
        private IQueryable<IProductType> _ProductTypes;
        public IQueryable<IProductType> ProductTypes
        {
            get
            {
                if (_ProductTypes == null)
                {
                    // Reaches product types through the BrandProductType link rows. For a brand
                    // with Id 3, every link row with BrandId 3 yields its ProductType.
                    _ProductTypes = DataContext.BrandProductTypes
                        .Where(i => i.BrandId == this.Id)
                        .Select(i => i.ProductType as IProductType);
                }
                return _ProductTypes;
            }
            set
            {
                _ProductTypes = value;
            }
        }

        public Brand()
        {
            // The callbacks run as items enter or leave each set, so the child's Brand
            // back-reference is set or cleared to match.
            _Products = new EntitySet<Product>(attach_Products, detach_Products);
            _BrandProductTypes = new EntitySet<BrandProductType>(attach_BrandProductTypes, detach_BrandProductTypes);
        }

        /// <summary>
        /// Identity column: the database assigns the value, and AutoSync.OnInsert copies it back
        /// into _Id after insert, so a new Brand reads 0 until then unless a caller sets it.
        /// </summary>
        [Column(Storage = "_Id", DbType = "Int NOT NULL IDENTITY",
            AutoSync = AutoSync.OnInsert, IsDbGenerated = true, IsPrimaryKey = true)]
        public int Id
        {
            get { return _Id; }
            set
            {
                // Equal values return early, so assigning the same Id raises no events.
                if (_Id != value)
                {
                    SendPropertyChanging();
                    _Id = value;
                    SendPropertyChanged("Id");
                }
            }
        }

        [Column(Storage = "_Name", DbType = "NVarChar(255)")]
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

        [Column(Storage = "_Description", DbType = "NVarChar(2000)")]
        public string Description
        {
            get { return _Description; }
            set
            {
                if (_Description != value)
                {
                    SendPropertyChanging();
                    _Description = value;
                    SendPropertyChanged("Description");
                }
            }
        }

        [Column(Storage = "_Logo", DbType = "NVarChar(500)")]
        public string Logo
        {
            get { return _Logo; }
            set
            {
                if (_Logo != value)
                {
                    SendPropertyChanging();
                    _Logo = value;
                    SendPropertyChanged("Logo");
                }
            }
        }

        [Association(Name = "Brand_Product", Storage = "_Products", ThisKey = "Id", OtherKey = "BrandId")]
        public EntitySet<Product> Products
        {
            get { return _Products; }
            // Assign replaces the contents of the existing set rather than the field, which keeps
            // the attach and detach callbacks wired to it.
            set { _Products.Assign(value); }
        }

        [Association(Name = "Brand_BrandProductType", Storage = "_BrandProductTypes", ThisKey = "Id", OtherKey = "BrandId")]
        public EntitySet<BrandProductType> BrandProductTypes
        {
            get { return _BrandProductTypes; }
            set { _BrandProductTypes.Assign(value); }
        }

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
            // Raised before the child is re-pointed, so this brand is reported as changing along
            // with the child.
            SendPropertyChanging();
            entity.Brand = this;
        }

        private void detach_Products(Product entity)
        {
            SendPropertyChanging();
            entity.Brand = null;
        }

        private void attach_BrandProductTypes(BrandProductType entity)
        {
            SendPropertyChanging();
            entity.Brand = this;
        }

        private void detach_BrandProductTypes(BrandProductType entity)
        {
            SendPropertyChanging();
            entity.Brand = null;
        }
    }
}
