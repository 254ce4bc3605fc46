/*
 * LINQ to SQL mapping for the dbo.Promotion_Cashback table. CashbackDataContext exposes the table,
 * and Promotion_Cashback maps one row per promotion rule, keyed by PromotionRuleId. Each property
 * setter raises PropertyChanging before it stores a differing value and PropertyChanged after.
 * This lets the DataContext track edits, so SubmitChanges writes only the rows that changed.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Configuration;

namespace Telnoren.Commerce.Promotions.Cashback
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="TelnorenCommerce")]
	public partial class CashbackDataContext : System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// Static and shared by the constructors, so the attribute mapping is built once rather
		/// than for each context.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
    /// <summary>
    /// Reads the TelnorenCommerceConnectionString entry from the application configuration. The
    /// indexer returns null when that entry is missing, and reading ConnectionString then throws.
    /// </summary>
    public CashbackDataContext() :
				base(System.Configuration.ConfigurationManager.ConnectionStrings["TelnorenCommerceConnectionString"].ConnectionString, mappingSource)
		{
		}

        public CashbackDataContext(string connection) :
			base(connection, mappingSource)
		{
		}
		
		public CashbackDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public CashbackDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public CashbackDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
	
		public System.Data.Linq.Table<Promotion_Cashback> Promotion_Cashbacks
		{
			get
			{
				return this.GetTable<Promotion_Cashback>();
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Promotion_Cashback")]
	public partial class Promotion_Cashback : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _PromotionRuleId;
		
		/// <summary>
		/// FromTotal and ToTotal are nullable, and Promotion.Execute treats a null bound as an open
		/// end of the range.
		/// </summary>
		private System.Nullable<decimal> _FromTotal;
		
		private System.Nullable<decimal> _ToTotal;

		/// <summary>
		/// Not nullable, so a new row has a return amount of 0 until it is set.
		/// </summary>
		private decimal _ReturnAmount;
		
		public Promotion_Cashback()
		{
		}
		
		/// <summary>
		/// As the primary key, it allows at most one settings row per rule, and the controller and
		/// Context look rows up by it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PromotionRuleId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int PromotionRuleId
		{
			get
			{
				return this._PromotionRuleId;
			}
			set
			{
				// Assigning an equal value raises no events and marks nothing as changed.
				if ((this._PromotionRuleId != value))
				{
					this.SendPropertyChanging();
					this._PromotionRuleId = value;
					this.SendPropertyChanged("PromotionRuleId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FromTotal", DbType="Decimal(18,4)")]
		public System.Nullable<decimal> FromTotal
		{
			get
			{
				return this._FromTotal;
			}
			set
			{
				// In this nullable comparison, null against null counts as equal, while null
				// against a number counts as different.
				if ((this._FromTotal != value))
				{
					this.SendPropertyChanging();
					this._FromTotal = value;
					this.SendPropertyChanged("FromTotal");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ToTotal", DbType="Decimal(18,4)")]
		public System.Nullable<decimal> ToTotal
		{
			get
			{
				return this._ToTotal;
			}
			set
			{
				if ((this._ToTotal != value))
				{
					this.SendPropertyChanging();
					this._ToTotal = value;
					this.SendPropertyChanged("ToTotal");
				}
			}
		}
		
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReturnAmount", DbType="Decimal(18,4) NOT NULL")]
		public decimal ReturnAmount
		{
            get
			{
				return this._ReturnAmount;
			}
			set
			{
				if ((this._ReturnAmount != value))
				{
					this.SendPropertyChanging();
					this._ReturnAmount = value;
					this.SendPropertyChanged("ReturnAmount");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised before the field changes so that the DataContext can keep the original values.
        /// </summary>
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
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
