/*
 * LINQ to SQL entity mapped to dbo.Payment_Paypal, one row of PayPal API settings whose columns
 * mirror Models.Settings. Each property setter compares the new value with its field. Only when
 * they differ does it raise PropertyChanging with an empty property name, store the value, and
 * then raise PropertyChanged with the property's name, which is how the DataContext learns that a
 * row changed.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Telnoren.Commerce.Payments.PayPal {
  [Table(Name = "dbo.Payment_Paypal")]

  public class Payment_Paypal : INotifyPropertyChanging, INotifyPropertyChanged {
    /// <summary>
    /// One static instance with an empty property name is reused for every PropertyChanging event,
    /// so handlers cannot tell which property is about to change.
    /// </summary>
    private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

    private int _Id;

    private string _APIUsername;

    private string _APIPassword;

    private string _APISignature;

    private string _MerchantAccount;

    private bool _GoLive;

    /// <summary>
    /// Identity column: the database assigns Id on insert, and AutoSync.OnInsert copies the
    /// generated value back into this object after SubmitChanges.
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

    /// <summary>
    /// NVarChar(50) caps the username at 50 characters in the database, while password and
    /// signature allow 500.
    /// </summary>
    [Column(Storage = "_APIUsername", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]

    public string APIUsername {

      get {

        return this._APIUsername;

      }

      set {

        if ((this._APIUsername != value)) {

          this.SendPropertyChanging();

          this._APIUsername = value;

          this.SendPropertyChanged("APIUsername");

        }

      }

    }

    [Column(Storage = "_APIPassword", DbType = "NVarChar(500) NOT NULL", CanBeNull = false)]

    public string APIPassword {

      get {

        return this._APIPassword;

      }

      set {

        if ((this._APIPassword != value)) {

          this.SendPropertyChanging();

          this._APIPassword = value;

          this.SendPropertyChanged("APIPassword");

        }

      }

    }

    [Column(Storage = "_APISignature", DbType = "NVarChar(500) NOT NULL", CanBeNull = false)]

    public string APISignature {

      get {

        return this._APISignature;

      }

      set {

        if ((this._APISignature != value)) {

          this.SendPropertyChanging();

          this._APISignature = value;

          this.SendPropertyChanged("APISignature");

        }

      }

    }

    /// <summary>
    /// Unlike the other columns, MerchantAccount is nullable and is VarChar rather than NVarChar.
    /// </summary>
    [Column(Storage = "_MerchantAccount", DbType = "VarChar(256)")]

    public string MerchantAccount {

      get {

        return this._MerchantAccount;

      }

      set {

        if ((this._MerchantAccount != value)) {

          this.SendPropertyChanging();

          this._MerchantAccount = value;

          this.SendPropertyChanged("MerchantAccount");

        }

      }

    }

    [Column(Storage = "_GoLive", DbType = "Bit NOT NULL")]

    public bool GoLive {

      get {

        return this._GoLive;

      }

      set {

        if ((this._GoLive != value)) {

          this.SendPropertyChanging();

          this._GoLive = value;

          this.SendPropertyChanged("GoLive");

        }

      }

    }

    public event PropertyChangingEventHandler PropertyChanging;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void SendPropertyChanging() {

      // Handlers are checked for null first because raising an event with no subscribers would
      // throw.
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
