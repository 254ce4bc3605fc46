/*
 * LINQ to SQL context for the TelnorenCommerce database that exposes the PayPal settings and
 * order-token tables. Unless a caller passes its own, the mapping comes from the attributes read
 * by one static AttributeMappingSource.
 */
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Linq.Expressions;
using System.Configuration;
using System.Data;

namespace Telnoren.Commerce.Payments.PayPal
{
    [global::System.Data.Linq.Mapping.DatabaseAttribute(Name = "TelnorenCommerce")]
    public class PaypalDataContext : System.Data.Linq.DataContext
    {
        /// <summary>
        /// If the named connection string is not in the configuration, the indexer returns null and
        /// reading ConnectionString throws a NullReferenceException.
        /// </summary>
        public PaypalDataContext()
            : base(global::System.Configuration.ConfigurationManager.ConnectionStrings["TelnorenCommerceConnectionString1"].ConnectionString, mappingSource)
        {
        }

        public PaypalDataContext(string connection)
            : base(connection, mappingSource)
        {
        }

        public PaypalDataContext(IDbConnection connection)
            : base(connection, mappingSource)
        {
        }

        /// <summary>
        /// These overloads let a caller supply its own mapping in place of the shared attribute
        /// mapping.
        /// </summary>
        public PaypalDataContext(string connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        public PaypalDataContext(IDbConnection connection, MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }
        /// <summary>
        /// Queries are built on the returned table, and changes tracked through it are saved by
        /// SubmitChanges.
        /// </summary>
        public System.Data.Linq.Table<Payment_Paypal> Payment_Paypals
        {
            get
            {
                return this.GetTable<Payment_Paypal>();
            }
        }

        public System.Data.Linq.Table<Payment_Paypal_OrderToken> Payment_Paypal_OrderTokens
        {
            get
            {
                return this.GetTable<Payment_Paypal_OrderToken>();
            }
        }

        /// <summary>
        /// Static, so all contexts built without an explicit mapping source share this one
        /// instance.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();
    }
}
