/*
 * Declares the contract for a shopping cart: its owner and ordered flag, its items, a delivery
 * address with a matching set of invoice fields, the chosen payment and shipping, and the money
 * amounts.
 */
using System;
using System.Collections.Generic;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A shopping cart. Country and InvoiceCountry hold country names. The totals are written by
    /// Carts.Calculation.Calculator.
    /// </summary>
    public interface ICart
    {
        int Id { get; set; }
        DateTime CreateDate { get; set; }
        ICustomer Customer { get; set; }
        bool IsOrdered { get; set; }
        /// <summary>
        /// Only a getter is declared, so callers add or remove items through the returned list and
        /// cannot swap in a new list.
        /// </summary>
        List<ICartItem> CartItems { get; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Address1 { get; set; }
        string Address2 { get; set; }
        string City { get; set; }
        string State { get; set; }
        string Postcode { get; set; }
        string Country { get; set; }
        string Phone { get; set; }
        string InvoiceFirstName { get; set; }
        string InvoiceLastName { get; set; }
        string InvoiceAddress1 { get; set; }
        string InvoiceAddress2 { get; set; }
        string InvoiceCity { get; set; }
        string InvoiceState { get; set; }
        string InvoicePostcode { get; set; }
        string InvoiceCountry { get; set; }
        string InvoicePhone { get; set; }
        bool UseInvoiceAddress { get; set; }
        string Coupon { get; set; }
        string Remark { get; set; }
        /// <summary>
        /// IPayment is the same type that SyncPayments keeps in line with the installed payment
        /// add-ins, carrying MethodName, IsRedirect and IsEnable.
        /// </summary>
        IPayment Payment { get; set; }
        IShipping Shipping { get; set; }
        decimal InsuredAmount { get; set; }
        decimal Discount { get; set; }
        decimal PaymentMethodCost { get; set; }
        decimal ShippingCost { get; set; }
        decimal SubTotal { get; set; }
        decimal Total { get; set; }
        decimal TotalDiscount { get; set; }
        decimal TotalTaxCost { get; set; }
    }
}
