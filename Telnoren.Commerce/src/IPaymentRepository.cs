using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for payment settings, keyed by MethodName.
    /// </summary>
    public interface IPaymentRepository
    {
        IQueryable<IPayment> Payments { get; }
        void Post(IPayment payment);
        void Put(IPayment payment);
        void Delete(IPayment payment);
    }
}
