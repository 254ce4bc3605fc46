/*
 * Customer management on ServiceHost. Post checks the user name, rejects duplicates among stored
 * customers, makes sure a Connect user with that name exists, stamps CreateDate and saves. Put
 * checks the name the same way, but it requires both the Connect user and the stored customer to
 * exist, and it copies a fixed set of profile fields onto the stored entity. Each method runs in
 * its own transaction context, which rolls back and rethrows on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts.Customers;
using Telnoren.Domain;

namespace Telnoren.Commerce
{
    public partial class ServiceHost : IEditor, IVistor
    {
        public void Post(ICustomer customer, string password)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(customer.UserName))
                    {
                        // A null, empty or whitespace-only user name counts as missing.
                        throw new ArgumentNullException("Customer.UserName");
                    }

                    // Any stored customer with exactly the same user name makes Post fail with
                    // DuplicateNameException.
                    if (Telnoren.Commerce.Contexts.Customers.VistorBehavior.QueryCustomers(this).Any(i => i.UserName == customer.UserName)) {
                        throw new System.Data.DuplicateNameException(customer.UserName);
                    }

                    // An existing Connect user with this name is reused and the password is not
                    // applied. A user is only created when none is found, and any status other
                    // than Success becomes an InvalidOperationException carrying the status name.
                    var user = Telnoren.Connect.UserServices.FindUser(customer.UserName);
                    if (user == null)
                    {
                        var result = Telnoren.Connect.UserServices.CreateUser(customer.UserName, password, customer.MailAddress);
                        if (result != Telnoren.Connect.UserCreateStatus.Success)
                        {
                            throw new InvalidOperationException(result.ToString());
                        }
                    }
                    customer.CreateDate = DateTime.Now;
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICustomerRepository>();
                    repo.Post(customer);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }

        public void Put(ICustomer customer)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(customer.UserName))
                    {
                        throw new ArgumentNullException("Customer.UserName");
                    }

                    // The customer's own Id is excluded, so keeping the same name passes. Example:
                    // if customer 5 takes a name held by customer 8, the call fails.
                    if (Telnoren.Commerce.Contexts.Customers.VistorBehavior.QueryCustomers(this).Any(i => i.UserName == customer.UserName && i.Id != customer.Id))
                    {
                        throw new System.Data.DuplicateNameException(customer.UserName);
                    }

                    // Put never creates a Connect user, so renaming to a name with no Connect
                    // account throws KeyNotFoundException.
                    var user = Telnoren.Connect.UserServices.FindUser(customer.UserName);
                    if (user == null)
                    {
                        throw new KeyNotFoundException(customer.UserName);
                    }

                    // Changes are applied to the stored entity rather than the passed object.
                    // Fields not copied below, such as CreateDate, keep their stored values.
                    var entity = Telnoren.Commerce.Contexts.Customers.VistorBehavior.QueryCustomers(this).Where(i => i.Id == customer.Id).FirstOrDefault();
                    if (entity == null)
                    {
                        throw new KeyNotFoundException("Customer: " + customer.Id);
                    }
                    entity.Birthday = customer.Birthday;
                    entity.City = customer.City;
                    entity.Country = customer.Country;
                    entity.FirstName = customer.FirstName;
                    entity.Gender = customer.Gender;
                    entity.LastName = customer.LastName;
                    entity.MailAddress = customer.MailAddress;
                    entity.MiddleName = customer.MiddleName;
                    entity.Mobile = customer.Mobile;
                    entity.SavingPoint = customer.SavingPoint;
                    entity.StarLevel = customer.StarLevel;
                    entity.Telphone = customer.Telphone;
                    entity.UserName = customer.UserName;

                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICustomerRepository>();
                    repo.Put(entity);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }

        public void Delete(ICustomer customer)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    // Only the customer record is deleted; no Connect user call is made here.
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICustomerRepository>();
                    repo.Delete(customer);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }
    }
}
