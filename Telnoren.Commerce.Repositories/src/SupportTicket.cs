/*
 * Maps support tickets and their replies for LINQ to SQL and exports both through MEF. A ticket
 * links to its customer through CustomerId, exposed both as a mapped association and as an
 * interface property. The interface side fetches the customer through DataContext and caches it
 * until CustomerId changes. Replies are read through DataContext by SupportTicketId into a list
 * that is kept for later reads. Status is stored as an int and given out through the interface as
 * SupportStatus. Each reply points back to its ticket through SupportTicketId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.SupportTicket: a customer's question to the shop, answered in SupportReplies.
    /// </summary>
    [Table(Name = "dbo.SupportTicket")]
    [Export(typeof(ISupportTicket))]
    public class SupportTicket : Entity, ISupportTicket
    {
        private EntityRef<Customer> _Customer;

        /// <summary>
        /// Cache for the interface Customer only; the mapped association keeps its own reference in
        /// _Customer.
        /// </summary>
        private ICustomer _Customer_For_Entity;

        /// <summary>
        /// Stays null until the first read of SupportReplies fills it.
        /// </summary>
        private List<ISupportReply> _SupportReplies;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int CustomerId { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string Subject { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Body { get; set; }

        [Column(DbType = "NVarChar(256)")]
        public string Email { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// The SupportStatus as its number.
        /// </summary>
        [Column(DbType = "Int NOT NULL")]
        public int Status { get; set; }

        SupportStatus ISupportTicket.Status
        {
            // Plain casts with no range check: a stored 3 reads as (SupportStatus)3 whether or not
            // that member is defined.
            get { return (SupportStatus)Status; }
            set { Status = (int)value; }
        }

        [Association(Name = "Customer_SupportTicket", Storage = "_Customer", ThisKey = "CustomerId", OtherKey = "Id", IsForeignKey = true)]
        public Customer Customer
        {
            get { return _Customer.Entity; }
            set
            {
                _Customer.Entity = value;
                // Clearing the customer stores 0 in CustomerId, since the column is a non-nullable
                // int.
                CustomerId = value == null ? default(int) : value.Id;
            }
        }

        ICustomer ISupportTicket.Customer
        {
            get
            {
                // When no customer has CustomerId, FirstOrDefault gives null, the cache stays
                // empty and every later read queries again.
                if (_Customer_For_Entity == null || _Customer_For_Entity.Id != CustomerId)
                {
                    _Customer_For_Entity = DataContext.Customers.Where(i => i.Id == this.CustomerId).FirstOrDefault();
                }
                return _Customer_For_Entity;
            }
            set
            {
                _Customer_For_Entity = value;
                CustomerId = value == null ? default(int) : value.Id;
            }
        }

        /// <summary>
        /// Loaded from the stored replies on first read and kept, so replies added to it are
        /// saved by the next Put; the setter replaces the list.
        /// </summary>
        public List<ISupportReply> SupportReplies
        {
            get
            {
                // Loaded once, so a later change of Id does not reload it; setting the property to
                // null makes the next read query again.
                if (_SupportReplies == null)
                {
                    _SupportReplies = DataContext.SupportReplies.Where(i => i.SupportTicketId == this.Id).ToList<ISupportReply>();
                }
                return _SupportReplies;
            }
            set { _SupportReplies = value; }
        }
    }

    /// <summary>
    /// Row of dbo.SupportReply: one answer on a support ticket, from the customer or the shop.
    /// </summary>
    [Table(Name = "dbo.SupportReply")]
    [Export(typeof(ISupportReply))]
    public class SupportReply : ISupportReply
    {
        /// <summary>
        /// SupportReply does not derive from Entity, so it reaches its ticket only through this
        /// association.
        /// </summary>
        private EntityRef<SupportTicket> _SupportTicket;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int SupportTicketId { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string Subject { get; set; }

        [Column(DbType = "NVarChar(MAX)")]
        public string Body { get; set; }

        [Column(DbType = "NVarChar(256)")]
        public string UserName { get; set; }

        [Column(DbType = "NVarChar(256)")]
        public string Email { get; set; }

        [Column(DbType = "Bit NOT NULL")]
        public bool IsAdminReply { get; set; }

        [Column(DbType = "DateTime NOT NULL")]
        public DateTime CreateDate { get; set; }

        [Association(Name = "SupportTicket_SupportReply", Storage = "_SupportTicket", ThisKey = "SupportTicketId", OtherKey = "Id", IsForeignKey = true)]
        public SupportTicket SupportTicket
        {
            get { return _SupportTicket.Entity; }
            set
            {
                _SupportTicket.Entity = value;
                // Clearing the ticket stores 0 in SupportTicketId.
                SupportTicketId = value == null ? default(int) : value.Id;
            }
        }
    }
}
