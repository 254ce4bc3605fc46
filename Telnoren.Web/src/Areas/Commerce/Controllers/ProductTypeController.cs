/*
 * Admin pages for product types. Create and Edit posts are built by ProductTypeBinder, and all
 * three posts go through the private Save, which redirects to the list on success. SetFormData
 * lists the installed web-control and validator add-ins for the form, so both GET forms call it
 * before View.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.AddIn;
using Telnoren.Commerce.Contexts.ProductTypes;
using Telnoren.IoC;
using Telnoren.Web.Areas.Commerce.Binders;
using Telnoren.Web.Mvc;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    //http://{domain}/commerce/settings/producttypes
    public class ProductTypeController : ManagementController
    {
        public ActionResult Index()
        {
            return View(Actor.QueryProductTypes().OrderBy(i => i.Name));
        }

        public ActionResult Create()
        {
            SetFormData();
            // SetFormData runs before View so that the add-in lists exist when the form renders.
            return View(ObjectContainer.CreateInstance<IProductType>());
        }

        /// <summary>
        /// Redirects to the list, or answers the error as JSON.
        /// </summary>
        [HttpPost]
        public ActionResult Create([ModelBinder(typeof(ProductTypeBinder))] IProductType productType)
        {
            return Save(repository => repository.Post(productType));
        }

        public ActionResult Edit(int id)
        {
            var productType = Actor.QueryProductTypes().FirstOrDefault(i => i.Id == id);
            if (productType == null)
            {
                return this.HttpNotFound();
            }
            SetFormData();
            return View(productType);
        }

        [HttpPost]
        public ActionResult Edit([ModelBinder(typeof(ProductTypeBinder))] IProductType productType)
        {
            return Save(repository => repository.Put(productType));
        }

        [HttpPost]
        public ActionResult Delete(IProductType productType)
        {
            return Save(repository => repository.Delete(productType));
        }

        /// <summary>
        /// The success result is the same for Post, Put and Delete: a redirect to Index.
        /// </summary>
        private ActionResult Save(Action<IProductTypeRepository> save)
        {
            return Save(save, () => Redirect(Url.Action<ProductTypeController>(i => i.Index())));
        }

        private void SetFormData()
        {
            // ToList materialises the add-ins once, so the view does not create new instances each
            // time it enumerates the list.
            ViewData["WebControls"] = ObjectContainer.CreateInstances<IWebControl>().OrderBy(i => i.Name).ToList();
            ViewData["Validators"] = ObjectContainer.CreateInstances<IValidator>().OrderBy(i => i.Name).ToList();
        }
    }
}
