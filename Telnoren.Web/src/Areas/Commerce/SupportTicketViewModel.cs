/*
 * Holds the data for a support ticket: its id, subject, email, creation date and status, along
 * with an EditUrl string.
 */
namespace Telnoren.Web.Areas.Commerce
{
    using System;
    using Telnoren.Commerce;

    public class SupportTicketViewModel
    {
        public string EditUrl { get; set; }

        public int Id { get; set; }

        public string Subject { get; set; }

        public string Email { get; set; }

        public DateTime CreateDate { get; set; }

        public SupportStatus Status { get; set; }
    }
}
