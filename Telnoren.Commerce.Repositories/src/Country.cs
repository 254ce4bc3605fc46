/*
 * Maps rows of the dbo.Country table, keyed by country code, to objects that LINQ to SQL can
 * track, and exports the class through MEF as ICountry. Each scalar setter raises PropertyChanging
 * before storing a new value and PropertyChanged after it, and does nothing when the value is
 * equal. The two child collections are EntitySets built in the constructor with attach and detach
 * callbacks. Adding a tax or address to a country sets that child's Country back-reference, and
 * removing one clears it.
 */
using Telnoren.Commerce.Repositories;
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel.Composition;


namespace Telnoren.Commerce.Repositories
{
    [Export(typeof(ICountry))]
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Country")]
    public class Country : Entity, ICountry, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The changing notice carries no property name, so this one instance is shared by every
        /// property and every Country.
        /// </summary>
        private static System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new System.ComponentModel.PropertyChangingEventArgs(String.Empty);
        
        private string _CountryCode;
        
        private string _CountryName;
        
        private EntitySet<SubTax> _SubTaxes;
        
        private EntitySet<Address> _Addresses;
        

        /// <summary>
        /// Primary key, and also the key both associations below join on, matched against
        /// CountryCode in the child tables.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountryCode", DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
        public string CountryCode
        {
            get
            {
                return _CountryCode;
            }
            set
            {
                // Strings compare by value, so assigning an equal string raises no notices and no
                // change is recorded.
                if ((_CountryCode != value))
                {
                    
                    this.SendPropertyChanging();
                    _CountryCode = value;
                    this.SendPropertyChanged("CountryCode");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountryName", DbType="NVarChar(255)")]
        public string CountryName
        {
            get
            {
                return _CountryName;
            }
            set
            {
                if ((_CountryName != value))
                {
                    
                    this.SendPropertyChanging();
                    _CountryName = value;
                    this.SendPropertyChanged("CountryName");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Country_SubTax", Storage="_SubTaxes", ThisKey="CountryCode", OtherKey="CountryCode")]
        public EntitySet<SubTax> SubTaxes
        {
            get
            {
                return _SubTaxes;
            }
            set
            {
                // Assign keeps the EntitySet created in the constructor, with its callbacks, and
                // replaces its contents rather than the field.
                _SubTaxes.Assign(value);
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="Country_Address", Storage="_Addresses", ThisKey="CountryCode", OtherKey="CountryCode")]
        public EntitySet<Address> Addresses
        {
            get
            {
                return _Addresses;
            }
            set
            {
                _Addresses.Assign(value);
            }
        }

        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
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
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public Country()
        {
            // The callbacks run when an entity is added to or removed from the set, so each
            // child's Country follows the collection it is in.
            this._SubTaxes = new EntitySet<SubTax>(new Action<SubTax>(this.attach_SubTaxes), new Action<SubTax>(this.detach_SubTaxes));
            this._Addresses = new EntitySet<Address>(new Action<Address>(this.attach_Addresses), new Action<Address>(this.detach_Addresses));
        }

        private void attach_SubTaxes(SubTax entity)
        {
            // The country is reported as changing before the child's back-reference is set, and
            // every callback below repeats these two steps.
            this.SendPropertyChanging();
            entity.Country = this;
        }
        
        private void detach_SubTaxes(SubTax entity)
        {
            this.SendPropertyChanging();
            // Removing a child from the set leaves it with no country; the child row itself is not
            // deleted here.
            entity.Country = null;
        }
        
        private void attach_Addresses(Address entity)
        {
            this.SendPropertyChanging();
            entity.Country = this;
        }
        
        private void detach_Addresses(Address entity)
        {
            this.SendPropertyChanging();
            entity.Country = null;
        }
    }
}
