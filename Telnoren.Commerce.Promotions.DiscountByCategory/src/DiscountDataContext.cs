/*
 * LINQ to SQL data context over the TelnorenCommerce database that exposes the table of
 * discount-by-category settings rows. Every constructor passes its connection to the base
 * DataContext and then calls OnCreated. The constructors that take no mapping source use the
 * shared attribute-based one.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.Configuration;

namespace Telnoren.Commerce.Promotions.DiscountByCategory
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="TelnorenCommerce")]
	public partial class DiscountDataContext : System.Data.Linq.DataContext
	{
		/// <summary>
		/// Static, so the mapping read from the attributes on Promotion_DiscountByCategory is
		/// shared by every instance of this context.
		/// </summary>
		private static global::System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();

		partial void OnCreated();

		/// <summary>
		/// This constructor needs a TelnorenCommerceConnectionString entry in the configuration and
		/// throws if it is missing, while Context uses the string constructor instead.
		/// </summary>
		public DiscountDataContext() : 
				base(global::System.Configuration.ConfigurationManager.ConnectionStrings["TelnorenCommerceConnectionString"].ConnectionString, mappingSource)
		{
			this.OnCreated();
		}
		
		public DiscountDataContext(string connection) : 
				base(connection, mappingSource)
		{
			this.OnCreated();
		}
		
		public DiscountDataContext(global::System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			this.OnCreated();
		}
		
		public DiscountDataContext(string connection, global::System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			this.OnCreated();
		}
		
		public DiscountDataContext(global::System.Data.IDbConnection connection, global::System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			this.OnCreated();
		}
		
		/// <summary>
		/// GetTable returns the table bound to this context, so InsertOnSubmit or DeleteAllOnSubmit
		/// on it is sent by this same context's SubmitChanges.
		/// </summary>
		public global::System.Data.Linq.Table<Promotion_DiscountByCategory> Promotion_DiscountByCategories
		{
			get
			{
				return this.GetTable<Promotion_DiscountByCategory>();
			}
		}
	}
}
