/*
 * Contracts for a pluggable promotion that executes a promotion rule for a user within a
 * PromotionContext, reporting a bool result, and can remove that rule's settings for a user; its
 * views give MVC redirects to an index page and to one rule's settings.
 */
using Telnoren.Commerce.API;
using System;
using System.Web.Mvc;

namespace Telnoren.Commerce.AddIn
{
    public interface IPromotion
    {
        string Name { get; }
        string HeadLine { get; }
        IPromotionViews Views { get; }

        bool Execute(IPromotionRule rule, Telnoren.Connect.User user, PromotionContext context);
        void RemoveSettings(IPromotionRule rule, Telnoren.Connect.User user);
    }

    public interface IPromotionViews
    {
        RedirectToRouteResult Index();
        RedirectToRouteResult Settings(IPromotionRule rule);
    }
}
