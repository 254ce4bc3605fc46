/*
 * LINQ to SQL entity for one row of dbo.Promotion_DiscountByCategory, which holds a rule's
 * settings: the reduce type, the amount and the category. Each property setter acts only when the
 * value changes. It calls the partial Changing hook, raises PropertyChanging, stores the value,
 * raises PropertyChanged with the property name and calls the Changed hook. This lets the data
 * context track edits before SubmitChanges.
 */
#pragma warning disable 1591

namespace Telnoren.Commerce.Promotions.DiscountByCategory
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Promotion_DiscountByCategory")]
	public partial class Promotion_DiscountByCategory : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private int _DiscountRuleId;
		
		private int _ReduceType;
		
		private decimal _ReduceValue;

        private int _CategoryId;
		
		/// <summary>
		/// One shared args object with an empty property name serves every PropertyChanging event,
		/// since the name is not reported there.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		partial void OnCreated();
		/// <summary>
		/// These hooks do nothing unless a body is declared for them in another part of this
		/// partial class.
		/// </summary>
		partial void OnDiscountRuleIdChanging(int value);
		partial void OnDiscountRuleIdChanged();
		partial void OnReduceTypeChanging(int value);
		partial void OnReduceTypeChanged();
		partial void OnReduceValueChanging(decimal value);
		partial void OnReduceValueChanged();
		partial void OnCategoryChanging(int value);
		partial void OnCategoryChanged();

		public Promotion_DiscountByCategory()
		{
			OnCreated();
		}
		
		/// <summary>
		/// Primary key, so each rule id has at most one settings row, which is why lookups simply
		/// take the first match.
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
				// Assigning the same value raises no events, so the context does not see it as a
				// change.
				if ((this._DiscountRuleId != value))
				{
					this.OnDiscountRuleIdChanging(value);
					this.SendPropertyChanging();
					this._DiscountRuleId = value;
					this.SendPropertyChanged("DiscountRuleId");
					this.OnDiscountRuleIdChanged();
				}
			}
		}
		
		/// <summary>
		/// Stored as a plain int holding a ReduceType member value: 1 for a fee, 2 for a percent.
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
					this.OnReduceTypeChanging(value);
					this.SendPropertyChanging();
					this._ReduceType = value;
					this.SendPropertyChanged("ReduceType");
					this.OnReduceTypeChanged();
				}
			}
		}
		
		/// <summary>
		/// Stored with three decimal places; for ByPercent it is a fraction such as 0.150, and for
		/// ByFee it is the amount taken from each matching item, such as 5.000.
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
					this.OnReduceValueChanging(value);
					this.SendPropertyChanging();
					this._ReduceValue = value;
					this.SendPropertyChanged("ReduceValue");
					this.OnReduceValueChanged();
				}
			}
		}
		
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryId", DbType="Int NOT NULL")]
		public int CategoryId
		{
			get
			{
				return this._CategoryId;
			}
			set
			{
				if ((this._CategoryId != value))
				{
					this.OnCategoryChanging(value);
					this.SendPropertyChanging();
					this._CategoryId = value;
					this.SendPropertyChanged("CategoryId");
					this.OnCategoryChanged();
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised before the field changes, so change tracking can record the old state first.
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
#pragma warning restore 1591
