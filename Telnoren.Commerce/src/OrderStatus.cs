/*
 * Order lifecycle states numbered 1 to 7, so the default value 0 names no state.
 */
using System.Web;

namespace Telnoren.Commerce
{
    public enum OrderStatus
    {
        PaymentPending = 1,
        InProgress = 2,
        DeliveryCompleted = 3,
        DeliveryReturn = 4,
        Drawback = 5,
        Cancel = 6,
        Alert =7,
    }
}
