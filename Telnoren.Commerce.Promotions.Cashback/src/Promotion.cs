/*
 * Cashback promotion plug-in, exported through MEF as an IPromotion. Execute looks up the rule's
 * settings via Services.Current, which resolves a Context from the IoC container. When the order
 * total lies strictly inside the configured range, Execute subtracts ReturnAmount from the total
 * and adds it to the discount. RemoveSettings deletes the rule's row, and PromotionViews sends the
 * settings screen to CashbackController.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Routing;
using System.ComponentModel.Composition;
using Telnoren.Connect;
using Telnoren.Commerce.AddIn;
using Telnoren.IoC;

namespace Telnoren.Commerce.Promotions.Cashback
{
    class Services
    {
        internal static Context Current
        {
            get
            {
                return ContextContainer.Current.Resolve<Context>();
            }
        }
    }

    [Export(typeof(IPromotion))]
    public class Promotion:IPromotion
    {
        public string Name
        {
            get { return "Cashback"; }
        }

        public string HeadLine
        {
            get { return "Cashback"; }
        }

        public IPromotionViews Views
        {
            get { return new PromotionViews();}
        }

        public void RemoveSettings(IPromotionRule rule, User user)
        {
            Services.Current.Remove(rule);
        }


        public bool Execute(IPromotionRule rule, User user, PromotionContext context)
        {
            // With no row for the rule there is no cashback, and the method returns false.
            Promotion_Cashback settings= Services.Current.Find(rule);
            if (settings != null)
            {
                decimal total = context.Total;
                //return amount
                if (settings.FromTotal != null && settings.ToTotal != null)
                {
                    // Both bounds are exclusive. With FromTotal 100, ToTotal 500 and ReturnAmount
                    // 10, a total of 250 becomes 240 and the discount grows by 10, while a total
                    // of exactly 100 or 500 gets nothing.
                    if (total > settings.FromTotal.Value && total < settings.ToTotal.Value)
                    {
                        context.Discount += settings.ReturnAmount;
                        context.Total -= settings.ReturnAmount;
                        return true;
                    }
                }
                else
                {
                    // When only one bound is set, the other end is open, and when neither is set
                    // the method returns false.
                    if (settings.FromTotal != null)
                    {
                        if (total > settings.FromTotal)
                        {
                            context.Discount += settings.ReturnAmount;
                            context.Total -= settings.ReturnAmount;
                            return true;
                        }
                    }
                    else
                    {
                        if (settings.ToTotal != null)
                        {
                            if (total < settings.ToTotal.Value)
                            {
                                context.Discount += settings.ReturnAmount;
                                context.Total -= settings.ReturnAmount;
                                return true;
                            }
                        }
                    }
                }

            }

            return false;
        }
    }

    public class PromotionViews:Controller,IPromotionViews
    {
        public RedirectToRouteResult Index()
        {
            return null;
        }

        public RedirectToRouteResult Settings(IPromotionRule rule)
        {
            // The id route value matches the area route's id segment, so the rule id reaches
            // CashbackController.Index.
            return RedirectToAction("Index", "Cashback", new { id = rule.Id });
        }
    }
}
