/*
 * Walks one customer through four Shop.Scope units: it checks the new customer's login and stores
 * a first address, then edits that address and sees two duplicate registrations refused, then
 * deletes the address and the customer, and last confirms the customer is gone while its login
 * remains. Each scope looks the customer up again by name, so each step sees what the scope before
 * it stored, not an instance carried over.
 */
using System;
using System.Data;
using System.Linq;
using Telnoren.Commerce.Contexts.Customers;
using Telnoren.Connect;
using Xunit;

namespace Telnoren.Commerce.Tests
{
    public class CustomerTests
    {
        [Fact]
        public void A_customer_gets_a_login_an_address_book_and_a_unique_user_name()
        {
            // The name from Shop.Customer is the only link between the scopes; the checks below
            // expect it to have country code US and the password "Secret.1".
            var name = Shop.Customer();
            Shop.Scope(host =>
            {
                var customer = Shop.FindCustomer(host, name);
                Assert.Equal("US", customer.Country.CountryCode);
                Assert.NotNull(UserServices.ValidateUser(name, "Secret.1"));
                // Assert.Same needs the customer reached through the user login to be the very
                // instance FindCustomer returned in this scope, not just an equal one.
                Assert.Same(customer, UserAction.GetCustomer(UserServices.FindUser(name)));

                var address = Shop.New<IAddress>();
                address.City = "Springfield";
                address.Country = Shop.Us(host);
                // After Post the address must carry a non-zero Id, or the check below fails.
                ICustomerAction.Post(customer, address);
                Assert.NotEqual(0, address.Id);
            });

            Shop.Scope(host =>
            {
                var customer = Shop.FindCustomer(host, name);
                // Single fails unless the first scope stored exactly one address.
                var address = customer.Addresses.Single();
                Assert.Equal("United States", address.Country.CountryName);
                address.City = "Shelbyville";
                ICustomerAction.Put(customer, address);

                var twin = Shop.New<ICustomer>();
                twin.UserName = name;
                // The twin reuses the stored user name, so posting it must throw
                // DuplicateNameException.
                Assert.Throws<DuplicateNameException>(() => EditorBehavior.Post(host, twin, "Other.1"));
                // Registering a name that already has a login is refused too.
                Assert.Throws<InvalidOperationException>(() => UserAction.ToCustomer(new User { Name = name }, "Other.1"));
            });

            Shop.Scope(host =>
            {
                var customer = Shop.FindCustomer(host, name);
                // The City change made by Put in the previous scope must be visible here.
                Assert.Equal("Shelbyville", customer.Addresses.Single().City);
                ICustomerAction.Delete(customer, customer.Addresses.Single());
                EditorBehavior.Delete(host, customer);
            });

            Shop.Scope(host =>
            {
                // The deleted customer no longer shows up in the visitor query, but the login is
                // asserted to stay.
                Assert.False(VistorBehavior.QueryCustomers(host).Any(i => i.UserName == name));
                // The login stays.
                Assert.NotNull(UserServices.FindUser(name));
            });
        }
    }
}
