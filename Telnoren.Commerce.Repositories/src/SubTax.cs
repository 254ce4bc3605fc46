/*
 * Maps one dbo.SubTax row, a percentage tied to a tax, a country code and a state, for LINQ to
 * SQL, and exports it through MEF as ISubTax. It has two foreign keys, TaxId to Tax.Id and
 * CountryCode to Country.CountryCode, each kept in step with its EntityRef. A raw key cannot
 * change once its reference is loaded or assigned, and the reference setters update both the key
 * and the parent's SubTaxes collection. The explicit ISubTax.Country member exposes the country as
 * ICountry, looks it up through DataContext by code and caches the result in a separate field.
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
    [Table(Name = "dbo.SubTax")]
    [Export(typeof(ISubTax))]
    public class SubTax : Entity, ISubTax, INotifyPropertyChanging, INotifyPropertyChanged
    {
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// Cache used only by ISubTax.Country and kept apart from the mapped _Country reference; it
        /// is refreshed whenever its code no longer equals CountryCode.
        /// </summary>
        private ICountry country;

        private int _Id;

        private int _TaxId;

        private string _CountryCode;

        private string _State;

        private decimal _Percent;

        private EntityRef<Country> _Country;

        private EntityRef<Tax> _Tax;

        /// <summary>
        /// Callers through ISubTax see ICountry, while the mapped Country property stays typed as
        /// the concrete Country.
        /// </summary>
        ICountry ISubTax.Country
        {
            get
            {
                // A null result is not cached, so every read with no matching country queries
                // again; so does a read after CountryCode changed.
                if (country == null || country.CountryCode != this.CountryCode)
                    this.country = this.DataContext.Countries.Where(i => i.CountryCode == this.CountryCode).OfType<ICountry>().FirstOrDefault();
                // Null when no country row has the current code.
                return this.country;
            }
            set
            {
                // Setting null clears CountryCode; that column is NOT NULL, so the row cannot be
                // submitted in that state. Once the mapped Country reference is loaded or
                // assigned, the code changes through it (the CountryCode setter would throw).
                if (this._Country.HasLoadedOrAssignedValue)
                    this.Country = value == null ? null : this.DataContext.Countries.Where(i => i.CountryCode == value.CountryCode).FirstOrDefault();
                else
                    this.CountryCode = value == null ? null : value.CountryCode;
                // The value passed in is cached as it is, so the next read returns it without a
                // query as long as its CountryCode matches.
                this.country = value;
            }
        }
        public SubTax()
        {
            // Both references start empty, so neither key setter throws until a reference is
            // loaded or assigned.
            this._Country = default(EntityRef<Country>);
            this._Tax = default(EntityRef<Tax>);
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Id", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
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
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_TaxId", DbType = "Int NOT NULL")]
        public int TaxId
        {
            get
            {
                return this._TaxId;
            }
            set
            {
                if ((this._TaxId != value))
                {
                    // Throws while Tax holds an entity, so a row with a loaded Tax changes its tax
                    // only through the Tax property; for example, setting TaxId to 5 on such a row
                    // throws.
                    if (this._Tax.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._TaxId = value;
                    this.SendPropertyChanged("TaxId");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CountryCode", DbType = "VarChar(50) NOT NULL", CanBeNull = false)]
        public string CountryCode
        {
            get
            {
                return this._CountryCode;
            }
            set
            {
                if ((this._CountryCode != value))
                {
                    // Same guard as TaxId; the ISubTax.Country setter relies on it when choosing
                    // between assigning Country and setting CountryCode.
                    if (this._Country.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._CountryCode = value;
                    this.SendPropertyChanged("CountryCode");
                }
            }
        }
        
        /// <summary>
        /// The column rejects null, so a State must be set before the row is submitted.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_State", DbType = "VarChar(50) NOT NULL", CanBeNull = false)]
        public string State
        {
            get
            {
                return this._State;
            }
            set
            {
                if ((this._State != value))
                {
                    this.SendPropertyChanging();
                    this._State = value;
                    this.SendPropertyChanged("State");
                }
            }
        }
        
        /// <summary>
        /// The column name is bracketed because PERCENT is a reserved word in T-SQL; Decimal(18,4)
        /// keeps four decimal places, as in 7.2500.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "[Percent]", Storage = "_Percent", DbType = "Decimal(18,4) NOT NULL")]
        public decimal Percent
        {
            get
            {
                return this._Percent;
            }
            set
            {
                if ((this._Percent != value))
                {
                    this.SendPropertyChanging();
                    this._Percent = value;
                    this.SendPropertyChanged("Percent");
                }
            }
        }

        /// <summary>
        /// Joins on the country code rather than an integer id, so assigning Country copies that
        /// country's CountryCode into _CountryCode.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Country_SubTax", Storage = "_Country", ThisKey = "CountryCode", OtherKey = "CountryCode", IsForeignKey = true)]
        public Country Country
        {
            get
            {
                return this._Country.Entity;
            }
            set
            {
                Country previousValue = this._Country.Entity;
                // Also runs when nothing is loaded yet, even if the new value equals the empty
                // previous one, so the first assignment marks the reference as assigned.
                if (((previousValue != value) 
                            || (this._Country.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    // Removing this row from the old country's SubTaxes before adding it to the
                    // new one keeps it in at most one country's collection.
                    if ((previousValue != null))
                    {
                        this._Country.Entity = null;
                        previousValue.SubTaxes.Remove(this);
                    }
                    this._Country.Entity = value;
                    if ((value != null))
                    {
                        value.SubTaxes.Add(this);
                        this._CountryCode = value.CountryCode;
                    }
                    else
                    {
                        // Clearing the country leaves CountryCode null, which the NOT NULL column
                        // will not accept on submit.
                        this._CountryCode = default(string);
                    }
                    this.SendPropertyChanged("Country");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "Tax_SubTax", Storage = "_Tax", ThisKey = "TaxId", OtherKey = "Id", IsForeignKey = true)]
        public Tax Tax
        {
            get
            {
                return this._Tax.Entity;
            }
            set
            {
                Tax previousValue = this._Tax.Entity;
                if (((previousValue != value) 
                            || (this._Tax.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Tax.Entity = null;
                        previousValue.SubTaxes.Remove(this);
                    }
                    this._Tax.Entity = value;
                    if ((value != null))
                    {
                        value.SubTaxes.Add(this);
                        // Assigning a Tax with Id 3 sets TaxId to 3; assigning null resets TaxId
                        // to 0.
                        this._TaxId = value.Id;
                    }
                    else
                    {
                        this._TaxId = default(int);
                    }
                    this.SendPropertyChanged("Tax");
                }
            }
        }

        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // Every PropertyChanging event gets the shared empty-name arguments, so handlers
                // cannot tell which property is about to change.
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                // PropertyChanged carries the property's own name, such as "Percent" after a
                // Percent change.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
