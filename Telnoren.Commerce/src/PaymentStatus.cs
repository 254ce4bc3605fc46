/*
 * Payment states; the numbers skip 2, going from Pending 1 to Successed 3.
 */
namespace Telnoren.Commerce
{
    public enum PaymentStatus
    {
        Waiting = 0,
        Pending = 1,
        Successed = 3
    }
}
