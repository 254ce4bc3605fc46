using System;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.AddIn;
using Telnoren.Commerce.Contexts.ProductTypes;
using Telnoren.Domain;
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
            return View(ObjectContainer.CreateInstance<IProductType>());
        }

        /// <summary>
        /// Redirects to the list, or answers the error as JSON.
        /// </summary>
        [HttpPost]
        public ActionResult Create([ModelBinder(typeof(ProductTypeBinder))] IProductType productType)
        {
            return Save(productType, (repository, i) => repository.Post(i));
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
            return Save(productType, (repository, i) => repository.Put(i));
        }

        [HttpPost]
        public ActionResult Delete(IProductType productType)
        {
            return Save(productType, (repository, i) => repository.Delete(i));
        }

        private ActionResult Save(IProductType productType, Action<IProductTypeRepository, IProductType> save)
        {
            if (!ModelState.IsValid)
            {
                return Json(new { errors = ModelState.GetErrorMessages() });
            }
            try
            {
                using (var context = ObjectContainer.CreateInstance<TransactionContext>())
                {
                    save(ContextContainer.Current.Resolve<IProductTypeRepository>(), productType);
                    context.Commit();
                }
            }
            catch (Exception ex)
            {
                return Json(new { errors = ex.Message });
            }
            return Redirect(Url.Action<ProductTypeController>(i => i.Index()));
        }

        private void SetFormData()
        {
            ViewData["WebControls"] = ObjectContainer.CreateInstances<IWebControl>().OrderBy(i => i.Name).ToList();
            ViewData["Validators"] = ObjectContainer.CreateInstances<IValidator>().OrderBy(i => i.Name).ToList();
        }
    }
}
