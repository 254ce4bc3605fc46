/*
 * Declares the order record: a delivery address block, a matching Invoice-prefixed block, payment
 * and shipping references, and money and weight totals. The interface only stores these values and
 * computes nothing.
 */
using System;
using System.Collections.Generic;

namespace Telnoren.Commerce
{
    /// <summary>
    /// An order, copied from a cart (or entered by an administrator). Products, payment and
    /// shipping are kept by name and id, as they were when ordered.
    /// </summary>
    public interface IOrder
    {
        int Id { get; set; }
        DateTime OrderDate { get; set; }
        OrderStatus OrderStatus { get; set; }
        bool IsCompleted { get; set; }
        ICustomer Customer { get; set; }
        ICart Cart { get; set; }
        List<IOrderItem> OrderItems { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Address1 { get; set; }
        string Address2 { get; set; }
        string City { get; set; }
        string State { get; set; }
        string Postcode { get; set; }
        /// <summary>
        /// Country is a string here, whereas IAddress holds an ICountry object.
        /// </summary>
        string Country { get; set; }
        string Phone { get; set; }
        /// <summary>
        /// The Invoice fields repeat the delivery fields above for the billing address, with
        /// Country also as text.
        /// </summary>
        string InvoiceFirstName { get; set; }
        string InvoiceLastName { get; set; }
        string InvoiceAddress1 { get; set; }
        string InvoiceAddress2 { get; set; }
        string InvoiceCity { get; set; }
        string InvoiceState { get; set; }
        string InvoicePostcode { get; set; }
        string InvoiceCountry { get; set; }
        string InvoicePhone { get; set; }
        string Coupon { get; set; }
        string Remark { get; set; }
        /// <summary>
        /// The payment is held by name only, not as an IPayment reference.
        /// </summary>
        string PaymentName { get; set; }
        string ShippingTrackingCode { get; set; }
        /// <summary>
        /// Nullable, so an order may carry no shipping id.
        /// </summary>
        int? ShippingId { get; set; }
        decimal InsuredAmount { get; set; }
        decimal Discount { get; set; }
        decimal PaymentMethodCost { get; set; }
        decimal ShippingCost { get; set; }
        decimal SubTotal { get; set; }
        decimal Total { get; set; }
        decimal TotalDiscount { get; set; }
        decimal TotalTaxCost { get; set; }
        decimal TotalWeight { get; set; }
    }
}
