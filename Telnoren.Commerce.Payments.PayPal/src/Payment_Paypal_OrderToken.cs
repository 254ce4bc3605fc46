/*
 * LINQ to SQL entity for dbo.Payment_Paypal_OrderToken, a row that ties an order ID to a pay key
 * and a GUID trace token, together with correlation, build and execution-status columns and a
 * creation time. Setters follow the same change-notification pattern as Payment_Paypal. On a real
 * change they raise PropertyChanging with an empty name, assign the value, then raise
 * PropertyChanged with the property name, which lets the DataContext track the row.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Telnoren.Commerce.Payments.PayPal {
  [Table(Name = "dbo.Payment_Paypal_OrderToken")]

  public class Payment_Paypal_OrderToken : INotifyPropertyChanging, INotifyPropertyChanged {
    private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

    private int _Id;

    private int _OrderID;

    /// <summary>
    /// TimeStamp, Correlation, Build, PayKey and ExecStatus map to nullable columns, so a row can
    /// be inserted with them left null, whereas OrderID, OrderTraceToken and CreateTime are NOT
    /// NULL.
    /// </summary>
    private System.Nullable<System.DateTime> _TimeStamp;

    private string _Correlation;

    private string _Build;

    private string _PayKey;

    private System.Nullable<byte> _ExecStatus;

    private System.Guid _OrderTraceToken;

    /// <summary>
    /// DateTime is a value type, so an unset CreateTime holds DateTime.MinValue, which lies outside
    /// the range of the SQL DateTime column; inserts need a real time assigned.
    /// </summary>
    private System.DateTime _CreateTime;

    /// <summary>
    /// Id is generated by the database and copied back after insert through AutoSync.OnInsert,
    /// while OrderID is a separate column that the caller sets.
    /// </summary>
    [Column(Storage = "_Id", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]

    public int Id {

      get {

        return this._Id;

      }

      set {

        if ((this._Id != value)) {

          this.SendPropertyChanging();

          this._Id = value;

          this.SendPropertyChanged("Id");

        }

      }

    }

    [Column(Storage = "_OrderID", DbType = "Int NOT NULL")]

    public int OrderID {

      get {

        return this._OrderID;

      }

      set {

        if ((this._OrderID != value)) {

          this.SendPropertyChanging();

          this._OrderID = value;

          this.SendPropertyChanged("OrderID");

        }

      }

    }

    [Column(Storage = "_TimeStamp", DbType = "DateTime")]

    public System.Nullable<System.DateTime> TimeStamp {

      get {

        return this._TimeStamp;

      }

      set {

        // Comparing Nullable values with != treats two nulls as equal and a null against a value
        // as different, so setting null over null raises no events.
        if ((this._TimeStamp != value)) {

          this.SendPropertyChanging();

          this._TimeStamp = value;

          this.SendPropertyChanged("TimeStamp");

        }

      }

    }

    [Column(Storage = "_Correlation", DbType = "VarChar(64)")]

    public string Correlation {

      get {

        return this._Correlation;

      }

      set {

        if ((this._Correlation != value)) {

          this.SendPropertyChanging();

          this._Correlation = value;

          this.SendPropertyChanged("Correlation");

        }

      }

    }

    [Column(Storage = "_Build", DbType = "VarChar(64)")]

    public string Build {

      get {

        return this._Build;

      }

      set {

        if ((this._Build != value)) {

          this.SendPropertyChanging();

          this._Build = value;

          this.SendPropertyChanged("Build");

        }

      }

    }

    /// <summary>
    /// PayKey may hold up to 128 characters, twice the 64 allowed for Correlation and Build.
    /// </summary>
    [Column(Storage = "_PayKey", DbType = "VarChar(128)")]

    public string PayKey {

      get {

        return this._PayKey;

      }

      set {

        if ((this._PayKey != value)) {

          this.SendPropertyChanging();

          this._PayKey = value;

          this.SendPropertyChanged("PayKey");

        }

      }

    }

    /// <summary>
    /// ExecStatus is stored as TinyInt, whose 0 to 255 range matches the byte type exactly.
    /// </summary>
    [Column(Storage = "_ExecStatus", DbType = "TinyInt")]

    public System.Nullable<byte> ExecStatus {

      get {

        return this._ExecStatus;

      }

      set {

        if ((this._ExecStatus != value)) {

          this.SendPropertyChanging();

          this._ExecStatus = value;

          this.SendPropertyChanged("ExecStatus");

        }

      }

    }

    [Column(Storage = "_OrderTraceToken", DbType = "UniqueIdentifier NOT NULL")]

    public System.Guid OrderTraceToken {

      get {

        return this._OrderTraceToken;

      }

      set {

        if ((this._OrderTraceToken != value)) {

          this.SendPropertyChanging();

          this._OrderTraceToken = value;

          this.SendPropertyChanged("OrderTraceToken");

        }

      }

    }

    [Column(Storage = "_CreateTime", DbType = "DateTime NOT NULL")]

    public System.DateTime CreateTime {

      get {

        return this._CreateTime;

      }

      set {

        if ((this._CreateTime != value)) {

          this.SendPropertyChanging();

          this._CreateTime = value;

          this.SendPropertyChanged("CreateTime");

        }

      }

    }

    public event PropertyChangingEventHandler PropertyChanging;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void SendPropertyChanging() {

      if ((this.PropertyChanging != null)) {

        this.PropertyChanging(this, emptyChangingEventArgs);

      }

    }

    protected virtual void SendPropertyChanged(String propertyName) {

      if ((this.PropertyChanged != null)) {

        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

      }

    }
  }
}
