/*
 * Maps the dbo.Address table for LINQ to SQL and exports the class through MEF as IAddress. The
 * country is reachable in two ways, both keyed by CountryCode. The Country property goes through a
 * LINQ to SQL association. IAddress.Country queries the Countries table of the Entity base's
 * DataContext and caches the result. Both setters write CountryCode, so assigning either one moves
 * the key.
 */
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.Address: one address in a customer's address book.
    /// </summary>
    [Table(Name = "dbo.Address")]
    [Export(typeof(IAddress))]
    public class Address : Entity, IAddress
    {
        /// <summary>
        /// Backs the mapped Country association, which LINQ to SQL resolves from CountryCode.
        /// </summary>
        private EntityRef<Country> _Country;

        /// <summary>
        /// Cached result of the interface lookup, reused while its CountryCode still matches the
        /// column.
        /// </summary>
        private ICountry _Country_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int CustomerId { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string FirstName { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string LastName { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string Address1 { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string Address2 { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string City { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string State { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string Postcode { get; set; }

        [Column(DbType = "NVarChar(50)")]
        public string Phone { get; set; }

        [Column(DbType = "VarChar(50)")]
        public string CountryCode { get; set; }

        [Association(Name = "Country_Address", Storage = "_Country", ThisKey = "CountryCode", OtherKey = "CountryCode", IsForeignKey = true)]
        public Country Country
        {
            get { return _Country.Entity; }
            set
            {
                _Country.Entity = value;
                CountryCode = value == null ? null : value.CountryCode;
            }
        }

        /// <summary>
        /// The country of CountryCode, looked up in the current data context.
        /// </summary>
        ICountry IAddress.Country
        {
            get
            {
                if (CountryCode == null)
                {
                    return null;
                }
                // A cached country whose code differs from CountryCode is stale and is looked up
                // again; after CountryCode changes, the next read queries. A code with no country
                // row leaves the cache null, so every read queries again.
                if (_Country_For_Entity == null || _Country_For_Entity.CountryCode != CountryCode)
                {
                    _Country_For_Entity = DataContext.Countries.Where(i => i.CountryCode == this.CountryCode).FirstOrDefault();
                }
                return _Country_For_Entity;
            }
            set
            {
                _Country_For_Entity = value;
                // Assigning null clears both the cache and the key.
                CountryCode = value == null ? null : value.CountryCode;
            }
        }
    }
}
