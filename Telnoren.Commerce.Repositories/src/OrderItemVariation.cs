/*
 * Maps one dbo.OrderItemVariation row, a Name and Value pair tied to an order item, for LINQ to
 * SQL, and exports it through MEF as IOrderItemVariation. Each column setter stores a value only
 * when it differs, raising PropertyChanging before the store and PropertyChanged after it. The
 * OrderItemId key and the OrderItem reference are kept in step. Once the reference is loaded or
 * assigned, the key can change only through the reference, whose setter also updates the parents'
 * collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Telnoren.Commerce.Repositories
{
    [Table(Name = "dbo.OrderItemVariation")]
    [Export(typeof(IOrderItemVariation))]
    public class OrderItemVariation : Entity, IOrderItemVariation, INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Carries no property name, so one instance is made once and reused for every
        /// PropertyChanging event.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private int _Id;

        private int _OrderItemId;

        private string _Name;

        private string _Value;

        /// <summary>
        /// Holds the parent reference; its default value has nothing loaded or assigned, which is
        /// what the OrderItemId setter checks.
        /// </summary>
        private EntityRef<OrderItem> _OrderItem;

        public OrderItemVariation()
        {
            this._OrderItem = default(EntityRef<OrderItem>);
        }

        /// <summary>
        /// The database generates Id on insert, and AutoSync copies the new value back into the
        /// entity afterwards.
        /// </summary>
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
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_OrderItemId", DbType = "Int NOT NULL")]
        public int OrderItemId
        {
            get
            {
                return this._OrderItemId;
            }
            set
            {
                if ((this._OrderItemId != value))
                {
                    // Changing the raw key while the reference holds an entity would leave the two
                    // out of step, so LINQ to SQL's exception is thrown instead; assign OrderItem
                    // to switch parents.
                    if (this._OrderItem.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._OrderItemId = value;
                    this.SendPropertyChanged("OrderItemId");
                }
            }
        }
        
        /// <summary>
        /// CanBeNull = false matches the NOT NULL column; 500 and 1500 characters are the database
        /// limits for Name and Value.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Name", DbType = "NVarChar(500) NOT NULL", CanBeNull = false)]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if ((this._Name != value))
                {
                    this.SendPropertyChanging();
                    this._Name = value;
                    this.SendPropertyChanged("Name");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Value", DbType = "NVarChar(1500) NOT NULL", CanBeNull = false)]
        public string Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                if ((this._Value != value))
                {
                    this.SendPropertyChanging();
                    this._Value = value;
                    this.SendPropertyChanged("Value");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "OrderItem_OrderItemVariation", Storage = "_OrderItem", ThisKey = "OrderItemId", OtherKey = "Id", IsForeignKey = true)]
        public OrderItem OrderItem
        {
            get
            {
                return this._OrderItem.Entity;
            }
            set
            {
                OrderItem previousValue = this._OrderItem.Entity;
                if (((previousValue != value) 
                            || (this._OrderItem.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    // Detaches from the old parent before attaching to the new one, so the row is
                    // never in two parents' OrderItemVariations.
                    if ((previousValue != null))
                    {
                        this._OrderItem.Entity = null;
                        previousValue.OrderItemVariations.Remove(this);
                    }
                    this._OrderItem.Entity = value;
                    if ((value != null))
                    {
                        value.OrderItemVariations.Add(this);
                        // A parent with Id 12 sets OrderItemId to 12; assigning null resets it to
                        // 0.
                        this._OrderItemId = value.Id;
                    }
                    else
                    {
                        this._OrderItemId = default(int);
                    }
                    this.SendPropertyChanged("OrderItem");
                }
            }
        }

        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // Handlers receive the shared empty-name arguments, not the name of the property
                // about to change.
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
                // A new argument object is made on each call because it carries the changed
                // property's name.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
