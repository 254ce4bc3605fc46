using System.Linq;

namespace Telnoren.Commerce.Contexts.Payments
{
    public static class VistorBehavior
    {
        /// <summary>
        /// Every stored payment, disabled ones included; callers that offer payments to buyers
        /// filter on IsEnable themselves.
        /// </summary>
        public static IQueryable<IPayment> QueryPayments(this IVistor actor)
        {
            return Telnoren.IoC.ContextContainer.Current.Resolve<IPaymentRepository>().Payments;
        }
    }
}
