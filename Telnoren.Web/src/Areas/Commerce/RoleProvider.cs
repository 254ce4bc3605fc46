/*
 * An ASP.NET role provider that supports only two fixed roles, Administrator and Customer, and
 * keeps them in a commerce service instead of a role store. A user holds a role when the service
 * has an administrator or customer record with that user name. Adding a user to a role posts such
 * a record, removing deletes it, and every lookup queries the record lists. Each method makes its
 * own ServiceHost client, so the methods share no client state. Creating or deleting roles has no
 * effect because the role set is fixed.
 */
using Telnoren.Commerce.Contexts.Accounts;
using Telnoren.Commerce.Contexts.Customers;
using Telnoren.IoC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Security;

namespace Telnoren.Web.Areas.Commerce
{
    public class RoleProvider : System.Web.Security.RoleProvider
    {
        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            var client = new Telnoren.Commerce.ServiceHost();

            foreach (var username in usernames)
            {
                // The two role checks are independent, so naming both roles posts both records.
                // Role names other than these two are ignored.
                if (roleNames.Contains(Roles.Administrator))
                {
                    var administrator = ObjectContainer.CreateInstance<Telnoren.Commerce.IAdministrator>(null);
                    administrator.UserName = username;
                    client.Post(administrator);
                }
                if (roleNames.Contains(Roles.Customer))
                {
                    var customer = ObjectContainer.CreateInstance<Telnoren.Commerce.ICustomer>(null);
                    customer.UserName = username;
                    // Customers are posted with the configured default password; administrators
                    // are posted without one.
                    client.Post(customer, Telnoren.Commerce.Configuration.DefaultPassword);
                }
            }
        }

        public override string ApplicationName
        {
            get;
            set;
        }

        public override void CreateRole(string roleName)
        {
            //do nothing
        }

        /// <summary>
        /// Always reports failure, because neither of the two fixed roles can be removed.
        /// </summary>
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            return false;
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            var client = new Telnoren.Commerce.ServiceHost();

            if (roleName == Roles.Administrator)
            {
                // Matching is by substring, so "ann" selects both "ann" and "joanne".
                return client.QueryAdministrators()
                    .Where(i => i.UserName.Contains(usernameToMatch))
                    .Select(i => i.UserName)
                    .ToArray();
            }
            else if (roleName == Roles.Customer)
            {
                return client
                    .QueryCustomers()
                    .Where(i => i.UserName.Contains(usernameToMatch))
                    .Select(i => i.UserName)
                    .ToArray();
            }
            // A role name that is not one of the two known roles gives an empty array, not an
            // error.
            return new string[0];
        }

        public override string[] GetAllRoles()
        {
            return new[] { Roles.Administrator, Roles.Customer };
        }

        public override string[] GetRolesForUser(string username)
        {
            var client = new Telnoren.Commerce.ServiceHost();
            var roles = new List<string>();
            // Both lists are checked, so a user can hold both roles. The result lists
            // Administrator first, and a user with no record gets an empty array.
            if (client.QueryAdministrators().Any(i => i.UserName ==username))
            {
                roles.Add(Roles.Administrator);
            }
            if (client.QueryCustomers().Any(i => i.UserName == username))
            {
                roles.Add(Roles.Customer);
            }
            return roles.ToArray();
        }

        public override string[] GetUsersInRole(string roleName)
        {
            var client = new Telnoren.Commerce.ServiceHost();
            if (roleName == Roles.Administrator)
            {
                return client.QueryAdministrators().Select(i => i.UserName).ToArray();
            }
            else if (roleName == Roles.Customer)
            {
                return client.QueryCustomers().Select(i => i.UserName).ToArray();
            }
            return new string[0];
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            var client = new Telnoren.Commerce.ServiceHost();

            if (roleName == Roles.Administrator)
            {
                // Each call scans the queried list for an exact user name match.
                return client.QueryAdministrators().Any(i => i.UserName == username);
            }
            else if (roleName == Roles.Customer)
            {
                return client.QueryCustomers().Any(i => i.UserName == username);
            }
            return false;
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            var client = new Telnoren.Commerce.ServiceHost();

            foreach (var username in usernames)
            {
                if (roleNames.Contains(Roles.Administrator))
                {
                    // The record sent for deletion carries only the user name; its other members
                    // are left as the container creates them.
                    var administrator = ObjectContainer.CreateInstance<Telnoren.Commerce.IAdministrator>(null);
                    administrator.UserName = username;
                    client.Delete(administrator);
                }
                if (roleNames.Contains(Roles.Customer))
                {
                    var customer = ObjectContainer.CreateInstance<Telnoren.Commerce.ICustomer>(null);
                    customer.UserName = username;
                    client.Delete(customer);
                }
            }
        }

        public override bool RoleExists(string roleName)
        {
            // String equality is ordinal and case-sensitive, so "administrator" returns false.
            return roleName == Roles.Administrator || roleName == Roles.Customer;
        }

        /// <summary>
        /// Role names used by every method; a role passed by a caller must match these values
        /// exactly.
        /// </summary>
        class Roles
        {
            public static readonly string Administrator = "Administrator";

            public static readonly string Customer = "Customer";
        }
    }
}
