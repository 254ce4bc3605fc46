/*
 * LINQ to SQL DataContext for the TelnorenCommerce database, exposing the
 * Promotion_DiscountByProduct table through attribute mapping. Every constructor hands its
 * connection and mapping source to the base DataContext. The parameterless one reads the
 * "TelnorenCommerceConnectionString" entry from configuration.
 */
#region Telnoren.Commerce.Promotions.DiscountByProduct.DiscountByProductDataContext

#region using directives


using System.Data.Linq;
using System.Data.Linq.Mapping;
using Telnoren.IoC;
using System.Configuration;

#endregion

namespace Telnoren.Commerce.Promotions.DiscountByProduct
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="TelnorenCommerce")]
	public class DiscountByProductDataContext : System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// One static mapping source is shared by every constructor that does not receive its own.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();

		public DiscountByProductDataContext() : 
				base(System.Configuration.ConfigurationManager.ConnectionStrings["TelnorenCommerceConnectionString"].ConnectionString, mappingSource)
		{
		}
		
		public DiscountByProductDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public DiscountByProductDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public DiscountByProductDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public DiscountByProductDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public System.Data.Linq.Table<Promotion_DiscountByProduct> Promotion_DiscountByProducts
		{
			get
			{
				// Queries over this table are translated to SQL and run only when they are
				// enumerated.
				return this.GetTable<Promotion_DiscountByProduct>();
			}
		}
	}
}

#endregion
