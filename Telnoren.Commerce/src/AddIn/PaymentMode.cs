/*
 * Two payment modes, Standard stored as 0 and Sandbox as 1.
 */
namespace Telnoren.Commerce.AddIn
{
    public enum PaymentMode
    {
        Standard = 0,
        Sandbox = 1
    }
}
