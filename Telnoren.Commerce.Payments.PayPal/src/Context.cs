/*
 * Exported through MEF, each Context opens a PaypalDataContext at construction on the connection
 * from Configuration.FindConnection, and the setter lets callers replace it.
 */
using Telnoren.Commerce.Payments.PayPal.Models;
using System.ComponentModel.Composition;
using System.Web;

namespace Telnoren.Commerce.Payments.PayPal {
  [Export(typeof(Context))]
  internal class Context {
    private PaypalDataContext _DataContext;

    public Context() {
      this._DataContext = new PaypalDataContext(Configuration.FindConnection());
    }

    public PaypalDataContext DataContext {
      get { return _DataContext; }
      set { _DataContext = value; }
    }
  }
}
