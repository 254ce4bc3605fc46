/*
 * Serves the shipping admin page: Index renders the actor's shippings and their cost rules as JSON
 * along with the URLs of the three post actions, and Create, Edit and Delete pass a bound shipping
 * to the editor behavior and answer JSON. Create and Edit answer a shipping in the same shape
 * Index uses, so the page can show the result like a listed item.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;
using Telnoren;
using Telnoren.Globalization;
using Telnoren.IoC;
using Telnoren.Commerce;
using Telnoren.Web.Mvc;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    [Authorize(Roles = "Administrator")]
    public class ShippingController : ManagementController
    {
        [HttpGet]
        public ActionResult Index()
        {

            // Newest first by Id; ToArray runs the query here, so the serializer gets plain
            // anonymous objects with each shipping's rules as Id, From, To and Cost.
            ViewData["shippings"] = Telnoren.Commerce.JsonSerializer.SerializeToJson(
                Telnoren.Commerce.Contexts.Shippings.VistorBehavior
                .QueryShippings(Actor).OrderByDescending(i => i.Id)
                .Select(i => new
                {
                    Id = i.Id,
                    Name = i.Name,
                    Rules = from n in i.ShippingCostRules
                             select new 
                             {
                                 Id = n.Id,
                                 From = n.From,
                                 To = n.To,
                                 Cost = n.Cost
                             }
                })
                .ToArray());

            // The null arguments only pick the action; the URLs carry no shipping.
            ViewData["delete_action"] = Url.Action<ShippingController>(i => i.Delete(null));
            ViewData["add_action"] = Url.Action<ShippingController>(i => i.Create(null));
            ViewData["edit_action"] = Url.Action<ShippingController>(i => i.Edit(null));
            return View();
        }


        [HttpPost]
        public ActionResult Create(IShipping shipping)
        {
            // An invalid model saves nothing and answers its errors under ErrorMessages, not the
            // errors key that Save in the base class uses.
            if (ModelState.IsValid)
            {
                Telnoren.Commerce.Contexts.Shippings
                    .EditorBehavior.Post(Actor, shipping);

                // Id is read after Post returns, so the answer carries whatever Id the shipping
                // holds at that point.
                return Json(new
                {
                    shipping=new
                    {
                        Id=shipping.Id,
                        Name=shipping.Name,
                        Rules=shipping.ShippingCostRules
                                .Select(n=> { return new { Id=n.Id, From=n.From, To=n.To, Cost=n.Cost }; })
                    }
                });
            }
            else
            {
                return Json(new { ErrorMessages = ModelState.GetErrorMessages() });
            }
        }

        [HttpPost]
        public ActionResult Edit(IShipping shipping)
        {
            if (ModelState.IsValid)
            {
                Telnoren.Commerce.Contexts.Shippings
                    .EditorBehavior.Put(Actor, shipping);

                return Json(new
                {
                    shipping = new
                    {
                        Id = shipping.Id,
                        Name = shipping.Name,
                        Rules = shipping.ShippingCostRules
                                .Select(n => { return new { Id = n.Id, From = n.From, To = n.To, Cost = n.Cost }; })
                    }
                });
            }
            else
            {
                return Json(new { ErrorMessages = ModelState.GetErrorMessages() });
            }
        }

        [HttpPost]
        public ActionResult Delete(IShipping shipping)
        {
            // Runs without a model-state check and answers true once Delete returns; an exception
            // from it is not caught here.
            Telnoren.Commerce.Contexts.Shippings.EditorBehavior
                .Delete(Actor, shipping);
            return Json(true);
        }

    }
}
