/*
 * Admin-only MVC controller for one promotion rule's cashback settings. The GET action loads the
 * row for the rule id, or builds a blank one, for the view. The POST action inserts or updates the
 * posted totals and return amount, then answers with JSON naming the page to go to next.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Mvc;
using Telnoren.Commerce.Promotions.Cashback;

namespace Telnoren.Commerce.Promotions.Cashback.Controllers
{
    [Authorize(Roles = "Administrator")]
    public class CashbackController : Controller
    {
        public ActionResult Index(int id)
        {
            Promotion_Cashback cashback = (from i in Services.Current.DataContext.Promotion_Cashbacks where i.PromotionRuleId == id select i).FirstOrDefault();
            if (cashback == null)
            {
                // The blank row is not inserted, so it keeps the form usable for a rule that has
                // no settings yet.
                cashback = new Promotion_Cashback
                {
                    PromotionRuleId = id,
                };
            }
            return View(cashback);
        }

        [HttpPost]
        public ActionResult Index(Promotion_Cashback settings, string next)
        {
            // One context is held for the whole request, so the row found or inserted below is
            // tracked by the same DataContext that SubmitChanges runs on.
            Context context = Services.Current;
            Promotion_Cashback cashback = (from i in context.DataContext.Promotion_Cashbacks where i.PromotionRuleId == settings.PromotionRuleId select i).FirstOrDefault();
            if (cashback == null)
            {
                cashback = new Promotion_Cashback();
                cashback.PromotionRuleId = settings.PromotionRuleId;
                context.DataContext.Promotion_Cashbacks.InsertOnSubmit(cashback);
            }
            cashback.FromTotal = settings.FromTotal;
            cashback.ToTotal = settings.ToTotal;
            
            cashback.ReturnAmount = settings.ReturnAmount;
            context.DataContext.SubmitChanges();
            string nextUrl = string.Empty;
            // "prev" returns to the rule editor, and any other value, null included, goes to the
            // rule list.
            if (next == "prev")
            {
                nextUrl = Url.Action("Edit", "PromotionRule", new { id = settings.PromotionRuleId });
            }
            else
            {
                nextUrl = Url.Action("Index", "PromotionRule");
            }
            return Json(new { nextUrl= nextUrl });
        }
    }
}
