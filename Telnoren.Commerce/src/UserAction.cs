using System;
using System.Linq;
using Telnoren.Connect;

namespace Telnoren.Commerce
{
    /// <summary>
    /// What a signed-in user is in the shop: the customer record of the same UserName, and that
    /// customer's orders.
    /// </summary>
    public static class UserAction
    {
        /// <summary>
        /// The customer whose UserName is the user's Name, or null for a guest or a login that is
        /// not a customer.
        /// </summary>
        public static ICustomer GetCustomer(this User user)
        {
            if (user == null)
            {
                return null;
            }
            var name = user.Name;
            return Telnoren.Commerce.Contexts.Customers.VistorBehavior.QueryCustomers(new ServiceHost())
                .Where(i => i.UserName == name)
                .FirstOrDefault();
        }

        /// <summary>
        /// The user's own orders; none when the user is not a customer.
        /// </summary>
        public static IQueryable<IOrder> Orders(User user)
        {
            var customer = GetCustomer(user);
            if (customer == null)
            {
                return Enumerable.Empty<IOrder>().AsQueryable();
            }
            return customer.Orders;
        }

        /// <summary>
        /// One of the user's own orders, or null when the id is not one of them.
        /// </summary>
        public static IOrder Order(User user, int id)
        {
            return Orders(user).Where(i => i.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Registers a new user: creates the login with the password, then the customer record of
        /// that name. A name that already has a login is refused, so nobody can take over an
        /// existing account by registering its name.
        /// </summary>
        public static void ToCustomer(User user, string password)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            var result = UserServices.CreateUser(user.Name, password, user.Email);
            if (result != UserCreateStatus.Success)
            {
                throw new InvalidOperationException(result.ToString());
            }

            var customer = Telnoren.IoC.ObjectContainer.CreateInstance<ICustomer>();
            customer.UserName = user.Name;
            customer.MailAddress = user.Email;
            if (user.Profile != null)
            {
                customer.FirstName = user.Profile.FirstName;
                customer.LastName = user.Profile.LastName;
            }
            new ServiceHost().Post(customer, password);
        }
    }
}
