/*
 * Builds the shipping model for a form post by hand instead of leaving the cost rules to the base
 * binder. CreateModel gets an IShipping from the container and reads the rule keys listed in
 * ShippingCostRules.index. For each key it makes one IShippingCostRule from the matching prefixed
 * form fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.IoC;
using Telnoren.Commerce.Forms;

namespace Telnoren.Web.Areas.Commerce.Binders
{
    public class ShippingBinder : EntityBinder
    {
        /// <summary>
        /// The rules are named here so the base EntityBinder does not handle them; CreateModel
        /// fills them from the form itself.
        /// </summary>
        protected override string[] SkipProperties
        {
            get
            {
                return new string[] { "ShippingCostRules" };
            }
        }

        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            var shipping = ObjectContainer.CreateInstance<IShipping>();
            var form = controllerContext.HttpContext.Request.Form;
            // Holds the rule keys separated by commas. For example, "0,3" makes two rules, read
            // from ShippingCostRules[0].From and from ShippingCostRules[3].From and so on.
            var indices = form["ShippingCostRules.index"];
            // The list is created before the check, so a form with no index field gives an empty
            // list, not null.
            shipping.ShippingCostRules = new List<IShippingCostRule>();

            if (!String.IsNullOrWhiteSpace(indices))
            {
                var indexes = indices.Split(',');

                foreach (var i in indexes)
                {
                    var prefix = "ShippingCostRules[" + i + "]";
                    var rule = ObjectContainer.CreateInstance<IShippingCostRule>();

                    int id;
                    // A missing or non-numeric Id becomes -1, so the rule counts as one not yet
                    // saved.
                    if (Int32.TryParse(form[prefix + ".Id"], out id))
                        rule.Id = id;
                    else
                        rule.Id = -1; //not exist

                    decimal from;
                    // From, To and Cost each fall back to 0 when their field is missing or does
                    // not parse as a decimal in the current culture.
                    if (decimal.TryParse(form[prefix + ".From"], out from))
                        rule.From = from;
                    else
                        rule.From = 0;

                    decimal to;
                    if (decimal.TryParse(form[prefix + ".To"], out to))
                        rule.To = to;
                    else
                        rule.To = 0;

                    decimal cost;
                    if (decimal.TryParse(form[prefix + ".Cost"], out cost))
                        rule.Cost = cost;
                    else
                        rule.Cost = 0;

                    shipping.ShippingCostRules.Add(rule);
                }
            }

            return shipping;
        }
    }
}
