/*
 * Serves the brand management pages of the commerce area: a brand list sorted by name, a paged
 * list of one brand's products, and the create, edit and delete forms. Reads go through
 * Actor.QueryBrands and QueryProductTypes, and writes go through Actor.Post, Put and Delete. The
 * GET form actions fill ViewData with product type choices, a logo URL, an image upload URL and
 * validation metadata from SetValidator. The matching POST actions answer with either a redirect
 * to Index or a JSON object holding errors.
 */
namespace Telnoren.Web.Areas.Commerce.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Web;
    using System.Web.Mvc;
    using Telnoren.Commerce;
    using Telnoren.Commerce.Contexts.Brands;
    using Telnoren.Commerce.Contexts.ProductTypes;
    using Telnoren.Globalization;
    using Telnoren.Web.Mvc;
    using Telnoren.Web.Mvc.Paging;

    //http://{domain}/Commerce/Brand/
    public class BrandController :ManagementController
    {
        public ActionResult Index(string sort)
        {
            var brands = Actor.QueryBrands();
            // A null or empty sort, or exactly "asc" (case-sensitive), sorts ascending; any other
            // value sorts descending. ViewData["sort"] echoes the chosen direction to the view.
            if (string.IsNullOrEmpty(sort) || sort.Equals("asc"))
            {
                brands = brands.OrderBy(it => it.Name);
                ViewData["sort"] = "asc";
            }
            else
            {
                brands = brands.OrderByDescending(it=>it.Name);
                ViewData["sort"] = "desc";
            }
            return View(brands);
        }

        //http://{domain}//Commerce/Brand/Products/id?page=1&pagesize=10
        public ActionResult Products(int id, int? page, int? pagesize)
        {
            // This is null when no brand has this id; the view then gets a null Brand and an empty
            // page.
            Telnoren.Commerce.IBrand brand = Actor.QueryBrands().FirstOrDefault(i => i.Id == id);
            this.ViewData["Brand"] = brand;
            
            if (brand != null)
            {
                // Products are listed newest first by descending Id, and each one's Brand and
                // ProductType are read for their names.
                var products = brand.Products.OrderByDescending(i=>i.Id).Select(i => new ProductModel { 
                    Id = i.Id,
                    Name = i.Name,
                    BrandName = i.Brand.Name,
                    ProductTypeName = i.ProductType.Name
                });
                this.ViewData["ProductTypes"] = brand.ProductTypes.Where(i=>i.IsEnable).AsEnumerable();
                // When no page or pagesize is given, page 1 and Configuration.PageSize are used.
                return View(products.ToPagedList(page??1, pagesize??Telnoren.Commerce.Configuration.PageSize));
            }
            else
            {
                // With no brand found, every enabled product type is offered instead of the
                // brand's own.
                this.ViewData["ProductTypes"] = Actor.QueryProductTypes().Where(i => i.IsEnable).AsEnumerable() ;
                return View(new List<ProductModel>().ToPagedList(page ?? 1, pagesize ?? Telnoren.Commerce.Configuration.PageSize));
            }
        }
        public ActionResult Create()
        {
            // The null argument only selects the POST overload, so the validator metadata targets
            // the POST Create URL.
            SetValidator(Url.Action<BrandController>(i => i.Create(null)));
            var brand = IoC.ObjectContainer.CreateInstance<IBrand>();
            // No product types are passed to ToSelectableList here, whereas Edit passes the
            // brand's current ones.
            ViewData["ProductTypes"] = Actor.QueryProductTypes().OrderByDescending(i=>i.Id).ToSelectableList();
            ViewData["LogoUrl"] = BrandCommand.BuildLogoUrl(brand);
            ViewData["UploadUrl"] = Url.Action<ImageController>(i => i.Upload("brand", false));
            return View(brand);
        }

        //http://{domain}/Commerce/Brand/Create
        [HttpPostAttribute]
        public ActionResult Create(IBrand brand)
        {
            ActionResult result;
            // Invalid input comes back as JSON errors instead of a rendered view, so the posting
            // client must handle both a redirect and an errors object.
            if (this.ModelState.IsValid)
            {
                try
                {
                    Actor.Post(brand);
                    result = Redirect(Url.Action<BrandController>(i => i.Index(null)));
                }
                catch (System.Data.DuplicateNameException)
                {
                    // A DuplicateNameException from Actor.Post becomes a localized JSON error; any
                    // other exception is not caught here.
                    result = this.Json(new { errors = "The brand name already exists.".Localize() });
                }
            }
            else
            {
                result = this.Json(new { errors = ModelState.GetErrorMessages() });
            }
            return result;
        }

        //http://{domain}/Commerce/Brand/Edit/  
        public ActionResult Edit(int id)
        {
            Telnoren.Commerce.IBrand brand = Actor.QueryBrands().FirstOrDefault(i => i.Id == id);
            // An unknown id gives a 404 instead of an empty form.
            if (brand == null)
            {
                return this.HttpNotFound();
            }
            else
            {
                ViewData["LogoUrl"] = BrandCommand.BuildLogoUrl(brand);
                ViewData["UploadUrl"] = Url.Action<ImageController>(i => i.Upload("brand", false));
                ViewData["ProductTypes"] = Actor.QueryProductTypes().OrderByDescending(i => i.Id).ToSelectableList(brand.ProductTypes.ToArray());
                SetValidator(Url.Action<BrandController>(i => i.Edit(null)));
                return View(brand);
            }
          
        }
        /// <summary>
        /// Stores client validation rules for Name, Description and Logo, tied to the given action
        /// URL, in ViewData["Validator"].
        /// </summary>
        private void SetValidator(string action)
        {
            base.ViewData["Validator"] = ModelClientMetadataBuilder.BuildFor<IBrand>(action)
                    .ValidateFor(i => i.Name)
                    .ValidateFor(i => i.Description)
                    .ValidateFor(i => i.Logo)
                    .ToMetadata();
        }
        //http://{domain}/Commerce/Brand/Edit/  
        [HttpPostAttribute]
        public ActionResult Edit(IBrand brand)
        {
            ActionResult result;
            if (this.ModelState.IsValid)
            {
                try
                {
                    // The error handling matches Create: a duplicate name gives a localized JSON
                    // error, and success redirects to Index.
                    Actor.Put(brand);
                    result = Redirect(Url.Action<BrandController>(i => i.Index(null)));
                }
                catch (System.Data.DuplicateNameException)
                {
                    result = this.Json(new { errors = "The brand name already exists.".Localize() });
                }
            }
            else
            {
                result = this.Json(new { errors = ModelState.GetErrorMessages() });
            }
            return result;
        }

        //http://{domain}/Commerce/Brand/Delete/  
        [HttpPostAttribute]
        public ActionResult Delete(IBrand brand)
        {
            // Answers JSON true once Actor.Delete returns; exceptions from Delete are not caught
            // here.
            Actor.Delete(brand);
            return this.Json(true);
        }
    }
}
