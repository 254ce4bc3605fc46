/*
 * Pairs a payment record with a shipping record as one object; both properties simply get and set,
 * with no null checks.
 */
namespace Telnoren.Commerce.Services
{
    public class AddressInfo
    {
        private PaymentInfo payment;
        private ShippingInfo shipping;

        public PaymentInfo Payment
        {
            get => this.payment;
            set => this.payment = value;
        }

        public ShippingInfo Shipping
        {
            get => this.shipping;
            set => this.shipping = value;
        }
    }
}
