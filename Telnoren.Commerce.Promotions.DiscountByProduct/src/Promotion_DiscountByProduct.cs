/*
 * LINQ to SQL entity for dbo.Promotion_DiscountByProduct. Each row belongs to one promotion rule,
 * keyed by DiscountRuleId, and holds a product id, a reduce type and a reduce value. Every setter
 * does nothing when the value is unchanged. Otherwise it raises PropertyChanging before storing
 * and PropertyChanged after, which lets a DataContext track which fields to update on
 * SubmitChanges.
 */
#region Telnoren.Commerce.Promotions.DiscountByProduct.Promotion_DiscountByProduct

#region using directives

using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

#endregion

namespace Telnoren.Commerce.Promotions.DiscountByProduct
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Promotion_DiscountByProduct")]
	public class Promotion_DiscountByProduct : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name is reused for every PropertyChanging
		/// event, so handlers cannot learn from it which property is changing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _DiscountRuleId;
		
		private int _ReduceType;
		
		private decimal _ReduceValue;
		
		private int _ProductId;
		
	
		
		public Promotion_DiscountByProduct()
		{
		}

		#region  Public Properties

		/// <summary>
		/// As the primary key it allows one row per rule, so a lookup by rule id finds at most one
		/// row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DiscountRuleId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int DiscountRuleId
		{
			get
			{
				return this._DiscountRuleId;
			}
			set
			{
				if ((this._DiscountRuleId != value))
				{
					this.SendPropertyChanging();
					this._DiscountRuleId = value;
					this.SendPropertyChanged("DiscountRuleId");
				}
			}
		}
		
		/// <summary>
		/// Holds a ReduceType value: 1 for a fixed fee, 2 for a percent fraction.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReduceType", DbType="Int NOT NULL")]
		public int ReduceType
		{
			get
			{
				return this._ReduceType;
			}
			set
			{
				if ((this._ReduceType != value))
				{
					this.SendPropertyChanging();
					this._ReduceType = value;
					this.SendPropertyChanged("ReduceType");
				}
			}
		}
		
		/// <summary>
		/// Three decimal places, so a percent fraction such as 0.125 fits.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReduceValue", DbType="Decimal(18,3) NOT NULL")]
		public decimal ReduceValue
		{
			get
			{
				return this._ReduceValue;
			}
			set
			{
				if ((this._ReduceValue != value))
				{
					this.SendPropertyChanging();
					this._ReduceValue = value;
					this.SendPropertyChanged("ReduceValue");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProductId", DbType="Int NOT NULL")]
		public int ProductId
		{
			get
			{
				return this._ProductId;
			}
			set
			{
				if ((this._ProductId != value))
				{
					this.SendPropertyChanging();
					this._ProductId = value;
					this.SendPropertyChanged("ProductId");
				}
			}
		}
		#endregion
	
		#region INotifyPropertyChanging Members
		
		public event PropertyChangingEventHandler PropertyChanging;
		#endregion
		
		#region INotifyPropertyChanged Members
		
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
		
		#region Private Methods
		
		protected virtual void SendPropertyChanging()
		{
			// Skips raising the event when nothing is subscribed.
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, Promotion_DiscountByProduct.emptyChangingEventArgs);
			}
		}
		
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

#endregion
