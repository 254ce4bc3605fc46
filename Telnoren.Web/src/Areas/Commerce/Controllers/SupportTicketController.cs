/*
 * Manages support tickets for the administrator page: Index lists a page of them, Edit shows one
 * with its status choices, and ChangeStatus, AddReply and Delete answer JSON. Every lookup by id
 * goes through QuerySupportTickets(Actor), so an id outside what the actor can see is answered as
 * not found. Changes are saved by putting the whole ticket back through the editor behavior.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Telnoren;
using Telnoren.Globalization;
using Telnoren.Connect;
using Telnoren.IoC;
using Telnoren.Commerce;
using Telnoren.Web.Mvc;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    public class SupportTicketController : ManagementController
    {
        public ActionResult Index(int? page, int? pagesize)
        {
            var tickets = Telnoren.Commerce.Contexts.SupportTickets.VistorBehavior
                .QuerySupportTickets(Actor).OrderByDescending(i => i.Id);

            // The pager gets the full ordered query and the same page and size defaults as the
            // slice below, so both agree on which page is shown.
            ViewData["Pager"] = Telnoren.Commerce.PagerModelBuilder.BuildPagerModel(tickets,
                Url.Action<SupportTicketController>(i => i.Index(null, null)),
                page ?? 1,
                pagesize?? Configuration.PageSize);

            // For page 3 and page size 20, skip is (3 - 1) * 20 = 40 and take is 20, giving items
            // 41 to 60; with no page given, skip is 0.
            int skip = ((page ?? 1) - 1) * (pagesize??Configuration.PageSize);
            int take = pagesize ?? Configuration.PageSize;
            ViewData["delete_action"] = Url.Action<SupportTicketController>(i => i.Delete(null));
            
            // Edit(-1) builds one template URL, and each row swaps the text -1 for its own id, so
            // ticket 42 gets the same URL with 42 in that place.
            var viewUrl = Url.Action<SupportTicketController>(i => i.Edit(-1));
            var items = tickets.Skip(skip)
                .Take(take)
                .Select(i => new SupportTicketViewModel
                {
                    Id = i.Id,
                    CreateDate = i.CreateDate,
                    Email = i.Email,
                    Subject = i.Subject,
                    EditUrl = viewUrl.Replace("-1", i.Id.ToString()),
                    Status = i.Status
                });


            // The items are not materialized here; the query runs when the view enumerates them.
            return View(items);
        }

        [HttpGet]
        public ActionResult Edit(int id)
        {
            // Only tickets visible to this actor are found; an unknown or hidden id is not found.
            var ticket = Telnoren.Commerce.Contexts.SupportTickets.VistorBehavior
                .QuerySupportTickets(Actor).Where(i => i.Id == id)
                .FirstOrDefault();
            if (ticket == null)
            {
                return this.HttpNotFound();
            }
            ViewData["changestatus_action"] = Url.Action<SupportTicketController>(i => i.ChangeStatus(id, UrlParameter<SupportStatus>.Empty));
            ViewData["reply_add_action"] = Url.Action<SupportTicketController>(i => i.AddReply(id, null));
            ViewData["index_action"] = Url.Action<SupportTicketController>(i => i.Index(null, null));      
            ViewData["Status"] = ticket.Status.ToSelectableList();

            return View(ticket);
        }


        [HttpPost]
        public ActionResult ChangeStatus(int id, SupportStatus status)
        {
            var ticket = Telnoren.Commerce.Contexts.SupportTickets.VistorBehavior
                .QuerySupportTickets(Actor).Where(i => i.Id == id)
                .FirstOrDefault();
            if (ticket == null)
            {
                return Json(new { Errors = "The support ticket cannot be found.".Localize() });
            }
            // Saves only on a real change; posting the current status answers true without a Put.
            if (ticket.Status != status)
            {
                ticket.Status = status;
                Telnoren.Commerce.Contexts.SupportTickets
                    .EditorBehavior.Put(Actor, ticket);
            }

            return Json(true);
        }

        [HttpPost]
        public ActionResult AddReply(int supportId, ISupportReply reply)
        {
            if (ModelState.IsValid)
            {
                var ticket = Telnoren.Commerce.Contexts.SupportTickets.VistorBehavior
                .QuerySupportTickets(Actor)
                .Where(i => i.Id == supportId)
                .FirstOrDefault();
                if (ticket == null)
                {
                    return Json(new { Errors = "The support ticket cannot be found.".Localize() });
                }
                // These fields are set on the server and overwrite any values bound from the post:
                // the reply is marked as an admin reply, named after the resolved User and stamped
                // with the server's local time.
                reply.IsAdminReply = true;
                reply.UserName = ContextContainer.Current.Resolve<User>().Name;
                reply.CreateDate = DateTime.Now;
                // The reply is appended to the ticket, and the whole ticket is put back to save
                // it.
                ticket.SupportReplies.Add(reply);
                Telnoren.Commerce.Contexts.SupportTickets
                    .EditorBehavior.Put(Actor, ticket);

                return Json(true);
            }
            else
            {
                return Json(new { ErrorMessages = ModelState.GetErrorMessages() });
            }
        }

        [HttpPost]
        public ActionResult Delete(ISupportTicket item)
        {
            Telnoren.Commerce.Contexts.SupportTickets.EditorBehavior
                .Delete(Actor, item);
            return Json(true);
        }
    }
}
