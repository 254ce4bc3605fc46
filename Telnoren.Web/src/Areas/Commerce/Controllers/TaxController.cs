/*
 * Admin pages for taxes and their rates by country and state. All three posts go through the
 * private Save, which turns a null SubTaxes into an empty list before the repository call and
 * redirects to the list on success. Create and Edit forms get the countries sorted by name for
 * their rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts.Countries;
using Telnoren.IoC;
using Telnoren.Web.Mvc;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    //http://{domain}/commerce/shop/taxes
    public class TaxController : ManagementController
    {
        /// <summary>
        /// Resolved again on every access.
        /// </summary>
        private static ITaxRepository Repository
        {
            get { return ContextContainer.Current.Resolve<ITaxRepository>(); }
        }

        public ActionResult Index()
        {
            return View(Repository.Taxes.OrderBy(i => i.Name).ToList());
        }

        public ActionResult Create()
        {
            var tax = ObjectContainer.CreateInstance<ITax>();
            // Starts with an empty list, so the form has no rows but a list to add them to.
            tax.SubTaxes = new List<ISubTax>();
            // The country list is built the same way for Edit.
            ViewData["Countries"] = Actor.QueryCountries().OrderBy(i => i.CountryName).ToSelectableList();
            return View(tax);
        }

        /// <summary>
        /// The tax with its rates by country and state (SubTaxes[i]); redirects to the list, or
        /// answers the errors as JSON.
        /// </summary>
        [HttpPost]
        public ActionResult Create(ITax tax)
        {
            return Save(tax, repository => repository.Post(tax));
        }

        public ActionResult Edit(int id)
        {
            var tax = Repository.Taxes.FirstOrDefault(i => i.Id == id);
            if (tax == null)
            {
                return this.HttpNotFound();
            }
            ViewData["Countries"] = Actor.QueryCountries().OrderBy(i => i.CountryName).ToSelectableList();
            return View(tax);
        }

        [HttpPost]
        public ActionResult Edit(ITax tax)
        {
            return Save(tax, repository => repository.Put(tax));
        }

        [HttpPost]
        public ActionResult Delete(ITax tax)
        {
            // Delete shares Save with Create and Edit, so it also defaults SubTaxes and redirects
            // to the list.
            return Save(tax, repository => repository.Delete(tax));
        }

        private ActionResult Save(ITax tax, Action<ITaxRepository> save)
        {
            return Save<ITaxRepository>(repository =>
            {
                // A post with no rate rows binds SubTaxes as null, and here it becomes an empty
                // list before Post, Put or Delete runs.
                tax.SubTaxes = tax.SubTaxes ?? new List<ISubTax>();
                save(repository);
            }, () => Redirect(Url.Action<TaxController>(i => i.Index())));
        }
    }
}
