using Telnoren.Commerce.Payments.PayPal.Models;
using System.ComponentModel.Composition;
using System.Web;

namespace Telnoren.Commerce.Payments.PayPal {
  /// <summary>
  /// Exported through MEF. Each new Context creates its own PaypalDataContext from
  /// Configuration.FindConnection().
  /// </summary>
  [Export(typeof(Context))]
  internal class Context {
    private PaypalDataContext _DataConext;

    public Context() {
      this._DataConext = new PaypalDataContext(Configuration.FindConnection());
    }

    public PaypalDataContext DataConext {
      get { return _DataConext; }
      set { _DataConext = value; }
    }
  }
}
