/*
 * Maps a customer row for LINQ to SQL and implements ICustomer on top of it. The public
 * associations are filled by LINQ to SQL from the context that loaded the object. The explicit
 * ICustomer members instead query the current scope's context by key columns. Country and the
 * default address are cached and queried again when the cached object's key no longer matches the
 * column. The address list is fetched once, and orders and tickets are returned as queries. The
 * two kinds of member share only the key columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.Customer: the shop's record of a login (UserName), with its address book,
    /// orders and support tickets.
    /// </summary>
    [Table(Name = "dbo.Customer")]
    [Export(typeof(ICustomer))]
    public class Customer : Entity, ICustomer
    {
        private EntityRef<Country> _Country;

        private EntitySet<Address> _Addresses = new EntitySet<Address>();

        private EntitySet<Order> _Orders = new EntitySet<Order>();

        private EntitySet<SupportTicket> _SupportTickets = new EntitySet<SupportTicket>();

        /// <summary>
        /// Cache behind ICustomer.Country. It is reused only while its CountryCode equals this
        /// row's CountryCode.
        /// </summary>
        private ICountry _Country_For_Entity;

        private IAddress _DefaultAddress_For_Entity;

        /// <summary>
        /// Filled on the first read of ICustomer.Addresses and never cleared. Addresses saved for
        /// this customer after that read do not appear in it.
        /// </summary>
        private List<IAddress> _Addresses_For_Entity;

        /// <summary>
        /// The database sets this value on insert, and it is copied back then. Until that happens
        /// it is 0, so the Id-filtered queries below look for rows with CustomerId 0.
        /// </summary>
        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(256) NOT NULL", CanBeNull = false)]
        public string UserName { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string FirstName { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string MiddleName { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string LastName { get; set; }

        [Column(DbType = "NVarChar(256)")]
        public string MailAddress { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string Telphone { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string Mobile { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string City { get; set; }

        [Column(DbType = "VarChar(50)")]
        public string CountryCode { get; set; }

        [Column(DbType = "DateTime")]
        public DateTime? Birthday { get; set; }

        [Column(DbType = "Bit")]
        public bool? Gender { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int SavingPoint { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int StarLevel { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime CreateDate { get; set; }

        [Column(DbType = "Int")]
        public int? DefaultAddressId { get; set; }

        /// <summary>
        /// The join is on the country code string, not on a numeric Id. The setter copies the code,
        /// or null.
        /// </summary>
        [Association(Name = "Country_Customer", Storage = "_Country", ThisKey = "CountryCode", OtherKey = "CountryCode", IsForeignKey = true)]
        public Country Country
        {
            get { return _Country.Entity; }
            set
            {
                _Country.Entity = value;
                CountryCode = value == null ? null : value.CountryCode;
            }
        }

        [Association(Name = "Customer_Address", Storage = "_Addresses", ThisKey = "Id", OtherKey = "CustomerId")]
        public EntitySet<Address> Addresses
        {
            get { return _Addresses; }
            // Assign replaces the set's contents with the given entities and keeps the same set
            // object.
            set { _Addresses.Assign(value); }
        }

        [Association(Name = "Customer_Order", Storage = "_Orders", ThisKey = "Id", OtherKey = "CustomerId")]
        public EntitySet<Order> Orders
        {
            get { return _Orders; }
            set { _Orders.Assign(value); }
        }

        [Association(Name = "Customer_SupportTicket", Storage = "_SupportTickets", ThisKey = "Id", OtherKey = "CustomerId")]
        public EntitySet<SupportTicket> SupportTickets
        {
            get { return _SupportTickets; }
            set { _SupportTickets.Assign(value); }
        }

        ICountry ICustomer.Country
        {
            get
            {
                // With no code there is no country, so null is returned without a query.
                if (CountryCode == null)
                {
                    return null;
                }
                // The cache is reused only while its code matches. For example, after CountryCode
                // changes to another code, the next read queries again. A lookup that finds
                // nothing leaves null, so it is retried on every read.
                if (_Country_For_Entity == null || _Country_For_Entity.CountryCode != CountryCode)
                {
                    _Country_For_Entity = DataContext.Countries.Where(i => i.CountryCode == this.CountryCode).FirstOrDefault();
                }
                return _Country_For_Entity;
            }
            set
            {
                // The given object is kept as it is and is not reloaded from the database; only
                // its code goes into the column.
                _Country_For_Entity = value;
                CountryCode = value == null ? null : value.CountryCode;
            }
        }

        IAddress ICustomer.DefaultAddress
        {
            get
            {
                if (DefaultAddressId == null)
                {
                    return null;
                }
                // For example, with DefaultAddressId 5 and a cached address with Id 5, the cache
                // is returned. After the column is set to 7 the Ids differ, so address 7 is
                // queried. The lookup uses the Id alone and is not limited to this customer's
                // addresses.
                if (_DefaultAddress_For_Entity == null || _DefaultAddress_For_Entity.Id != DefaultAddressId)
                {
                    _DefaultAddress_For_Entity = DataContext.Addresses.Where(i => i.Id == this.DefaultAddressId).FirstOrDefault();
                }
                return _DefaultAddress_For_Entity;
            }
            set
            {
                _DefaultAddress_For_Entity = value;
                // Null clears the column to null. Otherwise the address's Id is copied once, at
                // the moment of the set.
                DefaultAddressId = value == null ? default(int?) : value.Id;
            }
        }

        /// <summary>
        /// The address book, loaded on first read.
        /// </summary>
        List<IAddress> ICustomer.Addresses
        {
            get
            {
                if (_Addresses_For_Entity == null)
                {
                    // The list is stored and returned as is, so changes a caller makes to it stay
                    // visible on later reads from this object.
                    _Addresses_For_Entity = DataContext.Addresses.Where(i => i.CustomerId == this.Id).ToList<IAddress>();
                }
                return _Addresses_For_Entity;
            }
        }

        IQueryable<IOrder> ICustomer.Orders
        {
            // Nothing is cached here. A new query on the current context runs each time the result
            // is enumerated, so it includes orders saved since the last read.
            get { return DataContext.Orders.Where(i => i.CustomerId == this.Id); }
        }

        IQueryable<ISupportTicket> ICustomer.SupportTickets
        {
            get { return DataContext.SupportTickets.Where(i => i.CustomerId == this.Id); }
        }
    }
}
