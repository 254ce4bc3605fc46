using System.Linq;
using Telnoren.IoC;
using System.Data.Linq;
using System.Data;

namespace Telnoren.Commerce.Payments.PayPal
{
    using Telnoren.Commerce.Payments.PayPal.Models;

    internal static class Services
    {
        internal static Context Current
        {
            get
            {
                return Telnoren.IoC.ContextContainer.Current.Resolve<Context>();
            }
        }

        internal static Settings FindSettings()
        {
            Table<Payment_Paypal> Q = Current.DataConext.Payment_Paypals;

            Settings settings = Q
                .Select(i => new Settings()
                {
                    APIPassword = i.APIPassword,
                    APISignature = i.APISignature,
                    APIUsername = i.APIUsername,
                    MerchantAccount = i.MerchantAccount,
                    GoLive = i.GoLive
                }).FirstOrDefault();
            return settings;
        }

        internal static bool Update(Settings settings)
        {
            PaypalDataContext Context = Current.DataConext;
            Payment_Paypal Paypal = Context.Payment_Paypals.FirstOrDefault();
            if (Paypal == null)
            {
                Paypal = new Payment_Paypal();
                Context.Payment_Paypals.InsertOnSubmit(Paypal);
            }
            Paypal.APIPassword = settings.APIPassword;
            Paypal.APISignature = settings.APISignature;
            Paypal.APIUsername = settings.APIUsername;
            Paypal.MerchantAccount = settings.MerchantAccount;
            Paypal.GoLive = settings.GoLive;

            Context.SubmitChanges();


            return true;
        }
    }
}
