using System;
using System.Collections.Generic;
using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A customer record, tied to a login by UserName. A customer is a visitor acting for itself.
    /// </summary>
    public interface ICustomer : IVistor
    {
        int Id { get; set; }
        string UserName { get; set; }
        string FirstName { get; set; }
        string MiddleName { get; set; }
        string LastName { get; set; }
        string MailAddress { get; set; }
        string Telphone { get; set; }
        string Mobile { get; set; }
        string City { get; set; }
        ICountry Country { get; set; }
        DateTime? Birthday { get; set; }
        bool? Gender { get; set; }
        int SavingPoint { get; set; }
        int StarLevel { get; set; }
        DateTime CreateDate { get; set; }
        IAddress DefaultAddress { get; set; }
        List<IAddress> Addresses { get; }
        IQueryable<IOrder> Orders { get; }
        IQueryable<ISupportTicket> SupportTickets { get; }
    }
}
