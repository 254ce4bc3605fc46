/*
 * Maps rows of the dbo.Payment table, keyed by method name, to tracked LINQ to SQL objects, and
 * exports the class through MEF as IPayment. Every column setter compares the new value with the
 * stored one. Only when they differ does it raise PropertyChanging, store the value and raise
 * PropertyChanged with the property's name. The payment mode lives in a SmallInt column and
 * reaches IPayment callers as the PaymentMode enum through an explicit interface property that
 * casts in both directions.
 */
using Telnoren.Commerce;
using Telnoren.Commerce.AddIn;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Telnoren.Commerce.Repositories
{
    [Export(typeof(IPayment))]
    [Table(Name = "dbo.Payment")]
    public class Payment : Entity, IPayment, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared across all properties and instances, because the changing notice carries no
        /// property name.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private string _MethodName;

        private string _HeadLine;

        private System.Nullable<decimal> _AmountChange;

        private System.Nullable<decimal> _PercentChange;

        private bool _IsEnable;

        private bool _IsRedirect;

        private short _PaymentMode;

        /// <summary>
        /// Explicit implementation: callers holding a Payment see the raw short, and callers
        /// holding an IPayment see the enum. Both read and write the same _PaymentMode field and
        /// raise the same notices.
        /// </summary>
        PaymentMode IPayment.PaymentMode
        {
            get
            {
                // The cast does not check the value, so a stored number with no named PaymentMode
                // member still comes back as that number in enum form.
                return (PaymentMode)this.PaymentMode;
            }
            set
            {
                // Goes through the public setter rather than the field, so change tracking sees
                // the new mode.
                this.PaymentMode = (short)value;
            }
        }
        public Payment()
        {
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_MethodName", DbType = "VarChar(255) NOT NULL", CanBeNull = false, IsPrimaryKey = true)]
        public string MethodName
        {
            get
            {
                return this._MethodName;
            }
            set
            {
                if ((this._MethodName != value))
                {
                    this.SendPropertyChanging();
                    this._MethodName = value;
                    this.SendPropertyChanged("MethodName");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_HeadLine", DbType = "NVarChar(500) NOT NULL", CanBeNull = false)]
        public string HeadLine
        {
            get
            {
                return this._HeadLine;
            }
            set
            {
                if ((this._HeadLine != value))
                {
                    this.SendPropertyChanging();
                    this._HeadLine = value;
                    this.SendPropertyChanged("HeadLine");
                }
            }
        }

        /// <summary>
        /// Stored with four decimal places, while PercentChange below keeps two; null stands for a
        /// NULL column.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_AmountChange", DbType = "Decimal(18,4)")]
        public System.Nullable<decimal> AmountChange
        {
            get
            {
                return this._AmountChange;
            }
            set
            {
                // Lifted comparison on nullable decimals: null against null counts as equal and
                // raises nothing. 1.5 against 1.50 also counts as equal, so a change of scale
                // alone is not recorded.
                if ((this._AmountChange != value))
                {
                    this.SendPropertyChanging();
                    this._AmountChange = value;
                    this.SendPropertyChanged("AmountChange");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_PercentChange", DbType = "Decimal(18,2)")]
        public System.Nullable<decimal> PercentChange
        {
            get
            {
                return this._PercentChange;
            }
            set
            {
                if ((this._PercentChange != value))
                {
                    this.SendPropertyChanging();
                    this._PercentChange = value;
                    this.SendPropertyChanged("PercentChange");
                }
            }
        }

        /// <summary>
        /// NOT NULL bit column, so a plain bool is enough; a new Payment starts with false.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IsEnable", DbType = "Bit NOT NULL")]
        public bool IsEnable
        {
            get
            {
                return this._IsEnable;
            }
            set
            {
                if ((this._IsEnable != value))
                {
                    this.SendPropertyChanging();
                    this._IsEnable = value;
                    this.SendPropertyChanged("IsEnable");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IsRedirect", DbType = "Bit NOT NULL")]
        public bool IsRedirect
        {
            get
            {
                return this._IsRedirect;
            }
            set
            {
                if ((this._IsRedirect != value))
                {
                    this.SendPropertyChanging();
                    this._IsRedirect = value;
                    this.SendPropertyChanged("IsRedirect");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_PaymentMode", DbType = "SmallInt NOT NULL")]
        public short PaymentMode
        {
            get
            {
                return this._PaymentMode;
            }
            set
            {
                if ((this._PaymentMode != value))
                {
                    this.SendPropertyChanging();
                    this._PaymentMode = value;
                    this.SendPropertyChanged("PaymentMode");
                }
            }
        }

        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raised before any field is overwritten, so a listener can still read the old values.
        /// </summary>
        protected virtual void SendPropertyChanging() 
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        /// <summary>
        /// A new args object is made for each call, since this one carries the name of the property
        /// that changed.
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
}
