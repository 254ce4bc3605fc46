/*
 * Creates, updates and deletes customers and their addresses for an editor. Every method opens a
 * TransactionContext, resolves its repository from ContextContainer.Current, and commits after the
 * repository call; on any exception it rolls back and rethrows the original exception. Customer
 * creation and update also check the user name against other customer records and against the user
 * accounts kept by UserServices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Domain;
using Telnoren.IoC;
using Telnoren.Commerce.Contexts;
using Telnoren.Commerce.Contexts.Customers;
using System.Data;
using Telnoren.Connect;

namespace Telnoren.Commerce.Contexts.Customers {
    public static class EditorBehavior {

        /// <summary>
        /// Adds a customer record and creates a user account with the given password and the
        /// customer's mail address when none exists under that name yet. If the account already
        /// exists, the password is not used.
        /// </summary>
        public static void Post(this IEditor actor, ICustomer customer, string password) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    // A blank or whitespace name is rejected before any lookup, because both the
                    // duplicate check and the account lookup key on it.
                    if (string.IsNullOrWhiteSpace(customer.UserName)) {
                        throw new ArgumentNullException("Customer.UserName");
                    }
                    var repos = ContextContainer.Current.Resolve<ICustomerRepository>();
                    // Any stored customer already using this user name blocks the insert.
                    if (repos.Customers.Any(i => i.UserName == customer.UserName)) {
                        throw new DuplicateNameException(customer.UserName);
                    }

                    User user = UserServices.FindUser(customer.UserName);

                    if (user == null) {

                        UserCreateStatus result = UserServices.CreateUser(customer.UserName, password, customer.MailAddress);
                        // A failed account creation surfaces as InvalidOperationException carrying
                        // the status name, and the catch below rolls back the transaction.
                        if (result != UserCreateStatus.Success) {
                            throw new InvalidOperationException(result.ToString());
                        }
                    }
                    // CreateDate is stamped with local server time here, replacing whatever the
                    // caller set.
                    customer.CreateDate = DateTime.Now;
                    repos.Post(customer);
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Updates the stored customer with the same Id by copying the fields below onto it. The
        /// user name must be unique among other customers and must already have a user account.
        /// Fields not copied, such as CreateDate, keep their stored values.
        /// </summary>
        public static void Put(this IEditor actor, ICustomer customer) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    if (string.IsNullOrWhiteSpace(customer.UserName)) {
                        throw new ArgumentNullException("Customer.UserName");
                    }
                    var repos = ContextContainer.Current.Resolve<ICustomerRepository>();
                    // Excluding the customer's own Id lets a record keep its current name while
                    // still blocking a name held by another customer.
                    if (repos.Customers.Any(i => i.UserName == customer.UserName && i.Id != customer.Id)) {
                        throw new DuplicateNameException(customer.UserName);
                    }
                    User user = UserServices.FindUser(customer.UserName);

                    // Unlike Post, no account is created here, so renaming a customer to a name
                    // without an account fails with KeyNotFoundException.
                    if (user == null) {
                        throw new KeyNotFoundException(customer.UserName);
                    }
                    var item = repos.Customers.Where(i => i.Id == customer.Id).FirstOrDefault();
                    if (item == null) {
                        throw new KeyNotFoundException("Customer: " + customer.Id);
                    }

                    item.Birthday = customer.Birthday;
                    item.City = customer.City;
                    item.Country = customer.Country;
                    item.FirstName = customer.FirstName;
                    item.Gender = customer.Gender;
                    item.LastName = customer.LastName;
                    item.MailAddress = customer.MailAddress;
                    item.MiddleName = customer.MiddleName;
                    item.Mobile = customer.Mobile;
                    item.SavingPoint = customer.SavingPoint;
                    item.StarLevel = customer.StarLevel;
                    item.Telphone = customer.Telphone;
                    item.UserName = customer.UserName;

                    repos.Put(item);
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Removes the customer through the repository with no name or existence checks of its own.
        /// </summary>
        public static void Delete(this IEditor actor, ICustomer customer) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    var repos = ContextContainer.Current.Resolve<ICustomerRepository>();
                    repos.Delete(customer);
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }


        /// <summary>
        /// The address methods pass the customer's Id so the repository can tie the address to its
        /// owner; they run no checks of their own.
        /// </summary>
        public static void Post(this IEditor actor, ICustomer customer, IAddress address) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    var repos = ContextContainer.Current.Resolve<IAddressRepository>();
                    repos.Post(customer.Id, address);
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }


        public static void Put(this IEditor actor, ICustomer customer, IAddress address) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    var repos = ContextContainer.Current.Resolve<IAddressRepository>();
                    repos.Put(customer.Id, address);
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }


        public static void Delete(this IEditor actor, ICustomer customer, IAddress address) {
            using (var tran = ObjectContainer.CreateInstance<TransactionContext>()) {
                try {
                    var repos = ContextContainer.Current.Resolve<IAddressRepository>();
                    repos.Delete(customer.Id, address);
                    tran.Commit();
                }
                catch {
                    tran.Rollback();
                    throw;
                }
            }
        }

    }
}
