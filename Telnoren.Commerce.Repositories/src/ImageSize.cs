/*
 * Maps the dbo.ImageSize table, which holds a named width, a height and a custom flag, to a LINQ
 * to SQL entity exported through MEF as IImageSize. Unlike the other mapped classes, it does not
 * derive from Entity and has no associations or queries; it only stores column values and raises
 * change notifications. Every setter compares first, then raises PropertyChanging, writes the
 * field and raises PropertyChanged with the property's name.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data.Linq.Mapping;
namespace Telnoren.Commerce.Repositories
{
    [Export(typeof(IImageSize))]
    [Table(Name = "dbo.ImageSize")]
    public class ImageSize : IImageSize, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared args with an empty name, reused for every PropertyChanging raise.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

        private int _Id;
        private string _Name;
        private decimal _Width;
        private decimal _Height;
        private bool _IsCustom;

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        public ImageSize()
        {
        }

        /// <summary>
        /// Database-generated key: it stays at its default until an insert, when AutoSync.OnInsert
        /// writes the new identity back.
        /// </summary>
        [Column(Storage = "_Id", DbType = "Int NOT NULL IDENTITY",
            AutoSync = AutoSync.OnInsert, IsDbGenerated = true, IsPrimaryKey = true)]
        public int Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    SendPropertyChanging();
                    _Id = value;
                    SendPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// CanBeNull = false marks the member as non-nullable, matching the NOT NULL DbType; the
        /// column holds at most 50 characters.
        /// </summary>
        [Column(Storage = "_Name", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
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
        /// <summary>
        /// Stored with scale 2, so only two decimal places are kept in the database.
        /// </summary>
        [Column(Storage = "_Width", DbType = "Decimal(18,2) NOT NULL")]
        public decimal Width
        {
            get { return _Width; }
            set
            {
                if (_Width != value)
                {
                    SendPropertyChanging();
                    _Width = value;
                    SendPropertyChanged("Width");
                }
            }
        }
        [Column(Storage = "_Height", DbType = "Decimal(18,2) NOT NULL")]
        public decimal Height
        {
            get { return _Height; }
            set
            {
                if (_Height != value)
                {
                    SendPropertyChanging();
                    _Height = value;
                    SendPropertyChanged("Height");
                }
            }
        }
        [Column(Storage = "_IsCustom", DbType = "Bit NOT NULL")]
        public bool IsCustom
        {
            get { return _IsCustom; }
            set
            {
                if (_IsCustom != value)
                {
                    SendPropertyChanging();
                    _IsCustom = value;
                    SendPropertyChanged("IsCustom");
                }
            }
        }

        /// <summary>
        /// Checks for subscribers first, because invoking the event with none attached would throw.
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
    }
}
