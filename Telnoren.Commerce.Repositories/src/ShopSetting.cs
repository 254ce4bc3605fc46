/*
 * Maps a shop settings row to dbo.ShopSetting with LINQ to SQL and builds picture size settings
 * for it on demand. Each column property follows one pattern: compare with the stored field, raise
 * PropertyChanging, store, then raise PropertyChanged with the property's name, so assigning the
 * value already held raises nothing. ImageSettings is not a column. Its getter reads every
 * ImageSizes row through the inherited DataContext once, fills an ImageSettings container and
 * caches it on the instance. ImageSettings is a plain holder of four named sizes and a custom
 * list, with no database behaviour of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.ShopSetting holding shop-wide options; the Id is not database-generated and must
    /// be given by the caller.
    /// </summary>
    [Table(Name = "dbo.ShopSetting")]
    [Export(typeof(IShopSetting))]
    public class ShopSetting : Entity, IShopSetting, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// PropertyChanging always carries this one instance with an empty name, so handlers cannot
        /// learn from it which property is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// Not mapped to a column, so nothing assigned here is saved with the row.
        /// </summary>
        private IImageSettings _ImageSettings;

        private int _Id;

        private decimal _PriceIndex;

        /// <summary>
        /// Nullable column, like CurrencyISOCode; SizeUnit and WeightUnit are NOT NULL.
        /// </summary>
        private string _ThreadCulture;

        private string _CurrencyISOCode;

        private string _SizeUnit;

        private string _WeightUnit;

        private bool _EnableStock;

        /// <summary>
        /// ThumbnailWidth and ThumbnailHeight are separate columns; the ImageSettings getter does
        /// not read them, so they can differ from ImageSettings.Thumbnail.
        /// </summary>
        private int _ThumbnailWidth;

        private int _ThumbnailHeight;

        private int _DefaultDeliveryDays;

        /// <summary>
        /// Built once per instance from every row in ImageSizes and then cached; a later change to
        /// the table is not seen until a new setting object is used or the property is set again.
        /// </summary>
        public IImageSettings ImageSettings
        {
            get
            {
                // Only a read that finds the cache empty reaches the database; later reads return
                // the stored object.
                if (_ImageSettings == null)
                {
                    // All sizes are loaded into memory in one query, so the lookups below run
                    // without further database calls.
                    var sizes = this.DataContext.ImageSizes
                        .ToList();

                    // Each standard size uses the first non-custom row with that exact name, else
                    // a fixed default: Thumbnail and Detail 100x100 and 500x500, Cart and List
                    // 50x50. The name matched for the thumbnail is "Thumnail", so a stored row
                    // must use that spelling to be found. Defaults are new objects not attached to
                    // the DataContext. Rows flagged IsCustom go to CustomSizes whatever their
                    // name.
                    this._ImageSettings = new ImageSettings()
                    {
                        Thumbnail = sizes.Where(i => i.Name == "Thumnail" && !i.IsCustom)
                            .FirstOrDefault() ?? new ImageSize
                            {
                                Name = "Thumnail",
                                Height = 100,
                                Width = 100
                            },
                        Detail = sizes.Where(i => i.Name == "Detail" && !i.IsCustom)
                            .FirstOrDefault() ?? new ImageSize
                            {
                                Name = "Detail",
                                Height = 500,
                                Width = 500
                            },
                        Cart = sizes
                            .Where(i => i.Name == "Cart" && !i.IsCustom)
                            .FirstOrDefault() ?? new ImageSize
                            {
                                Name = "Cart",
                                Height = 50,
                                Width = 50
                            },
                        List = sizes
                            .Where(i => i.Name == "List" && !i.IsCustom)
                            .FirstOrDefault() ?? new ImageSize
                            {
                                Name = "List",
                                Height = 50,
                                Width = 50
                            },
                        CustomSizes = sizes
                            .Where(i => i.IsCustom)
                            .Select(i => (IImageSize)i)
                            .ToList()
                    };
                }
                // Each read returns the same object, so a caller's edits to its sizes are seen by
                // later reads on this instance.
                return _ImageSettings;
            }
            // A non-null value replaces the cache without writing any ImageSizes rows.
            set
            {
                // Assigning null makes the next read rebuild from the database.
                this._ImageSettings = value;
            }
        }

        /// <summary>
        /// Fields start at their defaults: Id 0, numbers 0, EnableStock false and strings null, so
        /// SizeUnit and WeightUnit must be set before the row is submitted.
        /// </summary>
        public ShopSetting()
        {
        }
        
        /// <summary>
        /// Unlike the other records, the key is not an identity column.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Id", DbType = "Int NOT NULL", IsPrimaryKey = true)]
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
                    // Changing is raised before the store so listeners can still read the old
                    // value; Changed is raised after, so they see the new one.
                    this.SendPropertyChanging();
                    // With no generated key the caller picks Id; two new rows with the same Id
                    // clash as primary keys on insert.
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }
        
        /// <summary>
        /// Decimal(18,4) keeps four places after the point, so 1.25 is stored as 1.2500.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_PriceIndex", DbType = "Decimal(18,4) NOT NULL")]
        public decimal PriceIndex
        {
            get
            {
                return this._PriceIndex;
            }
            set
            {
                if ((this._PriceIndex != value))
                {
                    this.SendPropertyChanging();
                    this._PriceIndex = value;
                    this.SendPropertyChanged("PriceIndex");
                }
            }
        }
        
        /// <summary>
        /// Any text up to 50 characters is accepted; nothing here checks it against known cultures.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ThreadCulture", DbType = "NVarChar(50)")]
        public string ThreadCulture
        {
            get
            {
                return this._ThreadCulture;
            }
            set
            {
                if ((this._ThreadCulture != value))
                {
                    this.SendPropertyChanging();
                    this._ThreadCulture = value;
                    this.SendPropertyChanged("ThreadCulture");
                }
            }
        }
        
        /// <summary>
        /// Char(3) is fixed width, so SQL Server pads a shorter value with spaces; two letters come
        /// back with a trailing space.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CurrencyISOCode", DbType = "Char(3)")]
        public string CurrencyISOCode
        {
            get
            {
                return this._CurrencyISOCode;
            }
            set
            {
                if ((this._CurrencyISOCode != value))
                {
                    this.SendPropertyChanging();
                    this._CurrencyISOCode = value;
                    this.SendPropertyChanged("CurrencyISOCode");
                }
            }
        }
        
        /// <summary>
        /// CanBeNull = false marks the column as NOT NULL for LINQ to SQL; a null left here fails
        /// when the row is submitted.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_SizeUnit", DbType = "NVarChar(10) NOT NULL", CanBeNull = false)]
        public string SizeUnit
        {
            get
            {
                return this._SizeUnit;
            }
            set
            {
                if ((this._SizeUnit != value))
                {
                    this.SendPropertyChanging();
                    this._SizeUnit = value;
                    this.SendPropertyChanged("SizeUnit");
                }
            }
        }
        
        /// <summary>
        /// Same NOT NULL rule as SizeUnit, at most 10 characters.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_WeightUnit", DbType = "NVarChar(10) NOT NULL", CanBeNull = false)]
        public string WeightUnit
        {
            get
            {
                return this._WeightUnit;
            }
            set
            {
                if ((this._WeightUnit != value))
                {
                    this.SendPropertyChanging();
                    this._WeightUnit = value;
                    this.SendPropertyChanged("WeightUnit");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_EnableStock", DbType = "Bit NOT NULL")]
        public bool EnableStock
        {
            get
            {
                return this._EnableStock;
            }
            set
            {
                if ((this._EnableStock != value))
                {
                    this.SendPropertyChanging();
                    this._EnableStock = value;
                    this.SendPropertyChanged("EnableStock");
                }
            }
        }
        
        /// <summary>
        /// Example: setting 120 raises PropertyChanging, stores 120 and raises PropertyChanged with
        /// ThumbnailWidth; setting 120 again raises nothing.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ThumbnailWidth", DbType = "Int NOT NULL")]
        public int ThumbnailWidth
        {
            get
            {
                return this._ThumbnailWidth;
            }
            set
            {
                if ((this._ThumbnailWidth != value))
                {
                    this.SendPropertyChanging();
                    this._ThumbnailWidth = value;
                    this.SendPropertyChanged("ThumbnailWidth");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ThumbnailHeight", DbType = "Int NOT NULL")]
        public int ThumbnailHeight
        {
            get
            {
                return this._ThumbnailHeight;
            }
            set
            {
                if ((this._ThumbnailHeight != value))
                {
                    this.SendPropertyChanging();
                    this._ThumbnailHeight = value;
                    this.SendPropertyChanged("ThumbnailHeight");
                }
            }
        }
        
        /// <summary>
        /// Any int is accepted, including zero and negative values; no range is checked here.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_DefaultDeliveryDays", DbType = "Int NOT NULL")]
        public int DefaultDeliveryDays
        {
            get
            {
                return this._DefaultDeliveryDays;
            }
            set
            {
                if ((this._DefaultDeliveryDays != value))
                {
                    this.SendPropertyChanging();
                    this._DefaultDeliveryDays = value;
                    this.SendPropertyChanged("DefaultDeliveryDays");
                }
            }
        }

        #region INotifyPropertyChanging Members

        /// <summary>
        /// LINQ to SQL listens to this event on attached rows to copy original values before the
        /// first change.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void SendPropertyChanging()
        {
            // With no subscribers nothing is raised, and the setter still stores the new value.
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Unlike SendPropertyChanging, each call builds new args carrying the property's name.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// Plain holder of picture sizes; CustomSizes starts as an empty list, never null after
    /// construction.
    /// </summary>
    [Export(typeof(IImageSettings))]
    public class ImageSettings : IImageSettings
    {
        /// <summary>
        /// Only CustomSizes is set here; the four named sizes stay null until assigned, whereas the
        /// ShopSetting getter fills all four.
        /// </summary>
        public ImageSettings()
        {
            CustomSizes = new List<IImageSize>();
        }

        public IImageSize Thumbnail
        {
            get; set;
        }

        public IImageSize Detail
        {
            get; set;
        }

        public IImageSize List
        {
            get; set;
        }

        public IImageSize Cart
        {
            get; set;
        }

        /// <summary>
        /// A settable List, so callers can replace it or add sizes to it in place.
        /// </summary>
        public List<IImageSize> CustomSizes
        {
            get; set;
        }
    }
}
