/*
 * Reads and writes one PayPal settings record through the Context that the IoC container resolves.
 * FindSettings copies the first Payment_Paypals row into a Settings object, or returns null when
 * the table is empty. Update overwrites that first row, inserting one if none exists, and saves
 * it.
 */
using System.Linq;
using Telnoren.IoC;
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
            return Current.DataContext.Payment_Paypals
                .Select(i => new Settings()
                {
                    APIPassword = i.APIPassword,
                    APISignature = i.APISignature,
                    APIUsername = i.APIUsername,
                    MerchantAccount = i.MerchantAccount,
                    GoLive = i.GoLive
                }).FirstOrDefault();
        }

        internal static bool Update(Settings settings)
        {
            PaypalDataContext context = Current.DataContext;
            Payment_Paypal paypal = context.Payment_Paypals.FirstOrDefault();
            if (paypal == null)
            {
                paypal = new Payment_Paypal();
                // The new row is queued for insert and filled by the assignments below, so one
                // SubmitChanges both creates and sets it.
                context.Payment_Paypals.InsertOnSubmit(paypal);
            }
            paypal.APIPassword = settings.APIPassword;
            paypal.APISignature = settings.APISignature;
            paypal.APIUsername = settings.APIUsername;
            paypal.MerchantAccount = settings.MerchantAccount;
            paypal.GoLive = settings.GoLive;

            context.SubmitChanges();


            // Returns true whenever SubmitChanges does not throw.
            return true;
        }
    }
}
