/*
 * Admin pages for products: a paged list with the highest Id first, a create form for a chosen
 * product type, an edit form and a delete post. Create and Edit posts both go through the private
 * Save, which replaces the product's categories with the posted category ids before the repository
 * call runs and answers the product's edit url as JSON. SetFormData fills the view data that both
 * GET forms share (brands, taxes, category tree, upload url and thumbnail url base), so it must
 * run before View in each of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts.Brands;
using Telnoren.Commerce.Contexts.Categories;
using Telnoren.Commerce.Contexts.Products;
using Telnoren.Commerce.Contexts.ProductTypes;
using Telnoren.Commerce.Contexts.ShopSettings;
using Telnoren.IoC;
using Telnoren.Web.Mvc;
using Telnoren.Web.Mvc.Paging;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    //http://{domain}/Commerce/Product/
    public class ProductController : ManagementController
    {
        //http://{domain}/commerce/products?page=1
        public ActionResult Index(int? page)
        {
            // The projection runs inside the query, so the brand and product type names are read
            // there rather than by loading each product; a null page becomes page 1.
            var products = Actor.QueryProducts().OrderByDescending(i => i.Id).Select(i => new ProductModel
            {
                Id = i.Id,
                Name = i.Name,
                BrandName = i.Brand.Name,
                ProductTypeName = i.ProductType.Name
            });
            // Only enabled product types go to the view.
            ViewData["ProductTypes"] = Actor.QueryProductTypes().Where(i => i.IsEnable).AsEnumerable();
            return View(products.ToPagedList(page ?? 1, Configuration.PageSize));
        }

        /// <summary>
        /// A new product of the product type, whose custom fields and variations the form shows.
        /// </summary>
        public ActionResult Create(int productTypeId)
        {
            // An id that matches no product type gives 404 instead of an empty form.
            var productType = Actor.QueryProductTypes().FirstOrDefault(i => i.Id == productTypeId);
            if (productType == null)
            {
                return this.HttpNotFound();
            }
            // The product type is set before SetFormData and View, so the form has that type's
            // custom fields and variations to show.
            var product = ObjectContainer.CreateInstance<IProduct>();
            product.ProductType = productType;
            SetFormData(product);
            return View(product);
        }

        /// <summary>
        /// The product comes from ProductBinder; its categories are the ids posted as CategoryList.
        /// Answers the url of the product's page, or the errors.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Create(IProduct product, int[] categoryList)
        {
            return Save(product, categoryList, repository => repository.Post(product));
        }

        public ActionResult Edit(int id)
        {
            IProduct product = Actor.QueryProducts().FirstOrDefault(i => i.Id == id);
            if (product == null)
            {
                return this.HttpNotFound();
            }
            SetFormData(product);
            return View(product);
        }

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Edit(IProduct product, int[] categoryList)
        {
            return Save(product, categoryList, repository => repository.Put(product));
        }

        [HttpPost]
        public ActionResult Delete(IProduct product)
        {
            // Only the posted product is passed to the repository; the answer is plain JSON true.
            return Save<IProductRepository>(repository => repository.Delete(product), () => Json(true));
        }

        /// <summary>
        /// The lambda given to WithIds sets each posted id on an ICategory, so Post and Put both
        /// store exactly the posted category set. product.Id is read only when the result lambda
        /// runs, not when Save is called.
        /// </summary>
        private ActionResult Save(IProduct product, int[] categoryList, Action<IProductRepository> save)
        {
            return Save<IProductRepository>(repository =>
            {
                product.Categories = WithIds<ICategory>(categoryList, (category, id) => category.Id = id);
                save(repository);
            }, () => Json(new { url = Url.Action<ProductController>(i => i.Edit(product.Id)) }));
        }

        private void SetFormData(IProduct product)
        {
            // The current brand and tax are passed along with the name-sorted lists.
            ViewData["Brands"] = Actor.QueryBrands().OrderBy(i => i.Name).ToSelectableList(product.Brand);
            ViewData["Taxes"] = ContextContainer.Current.Resolve<ITaxRepository>().Taxes.OrderBy(i => i.Name).ToSelectableList(product.Tax);
            ViewData["Categories"] = Telnoren.Web.Areas.Commerce.Web.UI.Selector.BuildCategories(product.Categories);
            ViewData["UploadUrl"] = Url.Action<ImageController>(i => i.Upload(Configuration.ProductImageFolder, false));
            // The url base is that of the thumbnail size named in the shop settings.
            ViewData["ImageUrlBase"] = Configuration.FindImageUrlBase(Configuration.ProductImageFolder, Actor.GetShopSettings().ImageSettings.Thumbnail.Name);
        }
    }
}
