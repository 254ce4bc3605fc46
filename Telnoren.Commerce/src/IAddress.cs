/*
 * Declares the address-book entry that IAddressRepository writes under an owning customer id and
 * that ICustomer lists.
 */
namespace Telnoren.Commerce
{
    /// <summary>
    /// One entry of a customer's address book.
    /// </summary>
    public interface IAddress
    {
        int Id { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Address1 { get; set; }
        string Address2 { get; set; }
        string City { get; set; }
        string State { get; set; }
        string Postcode { get; set; }
        string Phone { get; set; }
        /// <summary>
        /// An address points to a stored country keyed by CountryCode, while IOrder keeps Country
        /// as plain text.
        /// </summary>
        ICountry Country { get; set; }
    }
}
