/*
 * One reply to a support ticket, with author name, email, creation date and a flag marking
 * administrator replies.
 */
using System;

namespace Telnoren.Commerce
{
    public interface ISupportReply
    {
        DateTime CreateDate { get; set; }
        int Id { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        string UserName { get; set; }
        string Email { get; set; }
        bool IsAdminReply { get; set; }
    }
}
