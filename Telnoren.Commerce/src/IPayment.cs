using Telnoren.Commerce.AddIn;

namespace Telnoren.Commerce
{
    /// <summary>
    /// The shop's settings for one payment add-in, keyed by MethodName (the add-in's Name).
    /// AmountChange and PercentChange add a surcharge; PercentChange is a percentage.
    /// </summary>
    public interface IPayment
    {
        string MethodName { get; set; }
        string HeadLine { get; set; }
        decimal? AmountChange { get; set; }
        decimal? PercentChange { get; set; }
        bool IsEnable { get; set; }
        bool IsRedirect { get; set; }
        PaymentMode PaymentMode { get; set; }
    }
}
