using System.Collections.Generic;
using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// What customers do to their own records: their address book, and the name they are shown by.
    /// </summary>
    public static class ICustomerAction
    {
        public static void Post(ICustomer customer, IAddress address)
        {
            Telnoren.Commerce.Contexts.Customers.EditorBehavior.Post(new ServiceHost(), customer, address);
        }

        /// <summary>
        /// Only an address of the customer's own address book can be changed.
        /// </summary>
        public static void Put(ICustomer customer, IAddress address)
        {
            CheckOwnAddress(customer, address);
            Telnoren.Commerce.Contexts.Customers.EditorBehavior.Put(new ServiceHost(), customer, address);
        }

        /// <summary>
        /// Only an address of the customer's own address book can be deleted.
        /// </summary>
        public static void Delete(ICustomer customer, IAddress address)
        {
            CheckOwnAddress(customer, address);
            Telnoren.Commerce.Contexts.Customers.EditorBehavior.Delete(new ServiceHost(), customer, address);
        }

        /// <summary>
        /// First, middle and last name joined by spaces; the user name when there is no name.
        /// </summary>
        public static string FullName(ICustomer customer)
        {
            if (customer == null)
            {
                return string.Empty;
            }
            var name = string.Join(" ", new[] { customer.FirstName, customer.MiddleName, customer.LastName }
                .Where(i => !string.IsNullOrWhiteSpace(i))
                .Select(i => i.Trim()));
            return string.IsNullOrEmpty(name) ? customer.UserName : name;
        }

        private static void CheckOwnAddress(ICustomer customer, IAddress address)
        {
            if (customer.Addresses == null || !customer.Addresses.Any(i => i.Id == address.Id))
            {
                throw new KeyNotFoundException("Address: " + address.Id);
            }
        }
    }
}
