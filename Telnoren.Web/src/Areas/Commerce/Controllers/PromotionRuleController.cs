/*
 * Admin pages for promotion rules, each tied by PromotionName to an IPromotion add-in. Create and
 * Edit posts replace the rule's KillRules with the posted ids and save it. With next equal to
 * "settings" they then show the add-in's settings page, and otherwise they redirect to the list.
 * Settings and Delete look up the add-in whose Name equals the stored rule's PromotionName. Delete
 * removes that add-in's settings before it deletes the rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.AddIn;
using Telnoren.IoC;
using Telnoren.Web.Mvc;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    //http://{domain}/commerce/shop/promotions
    public class PromotionRuleController : ManagementController
    {
        /// <summary>
        /// A fresh repository is resolved on each access, and the query is not run until it is
        /// ordered, filtered or listed.
        /// </summary>
        private static IQueryable<IPromotionRule> Rules
        {
            get { return ContextContainer.Current.Resolve<IPromotionRuleRepository>().PromotionRules; }
        }

        public ActionResult Index()
        {
            // The installed add-ins go to the view together with the rules, which are listed by
            // Priority.
            ViewData["Promotions"] = ObjectContainer.CreateInstances<IPromotion>().ToList();
            return View(Rules.OrderBy(i => i.Priority).ToList());
        }

        /// <summary>
        /// The installed promotion add-ins.
        /// </summary>
        public ActionResult Extensions()
        {
            return View(ObjectContainer.CreateInstances<IPromotion>().OrderBy(i => i.Name).ToList());
        }

        public ActionResult Create()
        {
            var rule = ObjectContainer.CreateInstance<IPromotionRule>();
            // A new rule starts enabled, with an empty KillRules list, so the form can list it
            // without a null check.
            rule.IsEnable = true;
            rule.KillRules = new List<IPromotionRule>();
            // Every existing rule can be chosen as one that the new rule stops.
            ViewData["Rules"] = Rules.OrderBy(i => i.Priority).ToList();
            return View(rule);
        }

        /// <summary>
        /// The rules that this one stops are posted as killRuleIds; with next = "settings" the
        /// add-in's own settings page follows.
        /// </summary>
        [HttpPost]
        public ActionResult Create(IPromotionRule rule, int[] killRuleIds, string next)
        {
            return Save(rule, killRuleIds, next, repository => repository.Post(rule));
        }

        public ActionResult Edit(int id)
        {
            var rule = Rules.FirstOrDefault(i => i.Id == id);
            if (rule == null)
            {
                return this.HttpNotFound();
            }
            // The edited rule is left out, so it cannot be picked to stop itself.
            ViewData["Rules"] = Rules.Where(i => i.Id != id).OrderBy(i => i.Priority).ToList();
            return View(rule);
        }

        [HttpPost]
        public ActionResult Edit(IPromotionRule rule, int[] killRuleIds, string next)
        {
            return Save(rule, killRuleIds, next, repository => repository.Put(rule));
        }

        /// <summary>
        /// The settings page of the rule's add-in (its IPromotionViews).
        /// </summary>
        public ActionResult Settings(int id)
        {
            var rule = Rules.FirstOrDefault(i => i.Id == id);
            // A missing rule and a rule whose PromotionName matches no installed add-in both end
            // in 404.
            var promotion = rule == null ? null : ObjectContainer.CreateInstances<IPromotion>().FirstOrDefault(i => i.Name == rule.PromotionName);
            if (promotion == null)
            {
                return this.HttpNotFound();
            }
            // The add-in builds the whole result of this action.
            return promotion.Views.Settings(rule);
        }

        /// <summary>
        /// Removes the add-in's settings of the rule, then the rule.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(IPromotionRule rule)
        {
            // Works on the stored rule found by the posted Id. When no rule has that Id, nothing
            // is deleted, but the answer is still true.
            var stored = Rules.FirstOrDefault(i => i.Id == rule.Id);
            if (stored != null)
            {
                var promotion = ObjectContainer.CreateInstances<IPromotion>().FirstOrDefault(i => i.Name == stored.PromotionName);
                if (promotion != null)
                {
                    // The add-in's settings are removed first, with the user from the current
                    // container, and only then is the rule deleted.
                    promotion.RemoveSettings(stored, ContextContainer.Current.Resolve<Telnoren.Connect.User>());
                }
                return Save<IPromotionRuleRepository>(repository => repository.Delete(stored), () => Json(true));
            }
            return Json(true);
        }

        private ActionResult Save(IPromotionRule rule, int[] killRuleIds, string next, Action<IPromotionRuleRepository> save)
        {
            return Save<IPromotionRuleRepository>(repository =>
            {
                // Each posted id is set on an IPromotionRule, so the saved KillRules are exactly
                // the posted set.
                rule.KillRules = WithIds<IPromotionRule>(killRuleIds, (killRule, id) => killRule.Id = id);
                // With next = "settings", Settings(rule.Id) is returned directly, not through a
                // redirect, and it gives 404 if no stored rule has that Id.
                save(repository);
            }, () => next == "settings" ? Settings(rule.Id) : RedirectToAction("Index"));
        }
    }
}
