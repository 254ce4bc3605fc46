/*
 * A customer support ticket carrying subject, body, contact email, creation date, a SupportStatus
 * value and its replies.
 */
using System;
using System.Collections.Generic;

namespace Telnoren.Commerce
{
    public interface ISupportTicket
    {
        int Id { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        ICustomer Customer { get; set; }
        string Email { get; set; }
        DateTime CreateDate { get; set; }
        SupportStatus Status { get; set; }
        /// <summary>
        /// Replies belonging to this ticket, each flagged as admin or not.
        /// </summary>
        List<ISupportReply> SupportReplies { get; set; }
    }
}
