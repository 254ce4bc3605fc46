using System;
using System.Linq;
using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Ties a stored payment to the installed payment add-in of its MethodName.
    /// </summary>
    public static class IPaymentAction
    {
        /// <summary>
        /// The add-in behind the payment, or null when none of that name is installed.
        /// </summary>
        public static IPaymentMethod FindMethod(IPayment payment)
        {
            if (payment == null)
            {
                return null;
            }
            return Telnoren.IoC.ObjectContainer.CreateInstances<IPaymentMethod>()
                .Where(i => i.Name == payment.MethodName)
                .FirstOrDefault();
        }

        /// <summary>
        /// Throws when no add-in of the payment's name is installed. Otherwise IsRedirect is set as
        /// the add-in requires: a direct payment method collects its own form, any other
        /// redirects the buyer.
        /// </summary>
        public static void CheckMethod(IPayment payment)
        {
            var method = FindMethod(payment);
            if (method == null)
            {
                throw new InvalidOperationException("No payment add-in named '" + (payment == null ? null : payment.MethodName) + "' is installed.");
            }
            payment.IsRedirect = !(method is IDirectPaymentMethod);
        }
    }
}
