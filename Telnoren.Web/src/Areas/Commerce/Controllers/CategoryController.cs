/*
 * Serves the admin pages that list, create, edit, delete and re-parent categories for users in the
 * Administrator role. Reads go through Actor.QueryCategories, while writes go through the
 * EditorBehavior Post, Put and Delete calls or ICategory.MoveTo. The Create and Edit forms share
 * one set of ViewData entries, which SetFormData rebuilds when a post fails. Those entries include
 * a BindingCategories tree, made by CreateBindingCategories, that marks the current parent.
 * Outcomes reach the user through TempData on a redirect to the list, or through
 * ViewData["ErrorMessage"] on a redisplayed form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts.Categories;
using Telnoren.Commerce.Contexts.ProductTypes;
using Telnoren.Commerce.CustomFields.Client;
using Telnoren.SeoSchema;
using Telnoren.Web.Mvc;
using Telnoren.Web.Mvc.Paging;
using Telnoren.Commerce.Contexts.Brands;
using Telnoren.IoC;
using CategoryEditor = Telnoren.Commerce.Contexts.Categories.EditorBehavior;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    [Authorize(Roles = "Administrator")]
    public class CategoryController : ManagementController
    {
        public ActionResult Index()
        {
            // Starts from the top-level categories only; BuildItem then adds each one's
            // descendants, so the list holds the whole tree.
            var parentCategories = Actor.QueryCategories().Where(i => i.Parent == null);

            var categories = new List<ICategory>();
            foreach (var category in parentCategories)
            {
                categories.AddRange(BuildItem(category));
            }
            ViewData["change-parent-action"] = Url.Action<CategoryController>(i => i.ChangeParent(null, null));
            return View(categories);
        }

        public ActionResult Products(int id, int? page, int? pagesize)
        {
            var category = Actor.QueryCategories().FirstOrDefault(i => i.Id == id);
            ViewData["Category"] = category;
            ViewData["ProductTypes"] = Actor.QueryProductTypes().Where(i => i.IsEnable == true).AsEnumerable();
            IQueryable<ProductModel> productQuery;
            // An unknown id still renders the view, with an empty paged list, instead of a
            // not-found page.
            if (category != null)
            {
                // Orders newest first by descending Id, so ids 3, 9, 5 come out as 9, 5, 3.
                productQuery = category.Products.OrderByDescending(i => i.Id).Select(i => new ProductModel()
                {
                    Id = i.Id,
                    Name = i.Name,
                    BrandName = i.Brand.Name,
                    ProductTypeName = i.ProductType.Name
                });
                // Missing paging values fall back to page 1 and Configuration.PageSize.
                return View(productQuery.ToPagedList(page ?? 1, pagesize ?? Configuration.PageSize));
            }
            else
            {
                return View(new List<ProductModel>().ToPagedList(page ?? 1, pagesize ?? Configuration.PageSize));
            }
        }

        /// <summary>
        /// Flattens a category and its descendants depth-first, parent before children: A with
        /// children B (which has child C) and D gives A, B, C, D.
        /// </summary>
        List<ICategory> BuildItem(ICategory category)
        {
            var items = new List<ICategory>();
            items.Add(category);
            foreach (var child in category.Children)
            {
                items.AddRange(BuildItem(child));
            }

            return items;
        }

        #region Create methods

        public ActionResult Create(int? parentId)
        {
            var category = ObjectContainer.CreateInstance<ICategory>();
            if (parentId.HasValue)
            {
                // The parent is a stub carrying only the Id, which is enough for
                // CreateBindingCategories to mark the matching node as checked.
                var parentCategory = ObjectContainer.CreateInstance<ICategory>();
                parentCategory.Id = parentId.Value;
                category.Parent = parentCategory;
            }
            var firstLevelCategories = Actor.QueryCategories().Where(c => c.Parent == null);

            // Without a parentId, no node is pre-selected.
            ViewData["BindingCategories"] = CreateBindingCategories(firstLevelCategories, parentId.HasValue ? new ICategory[] { category.Parent } : null);
            ViewData["CategoryContainerID"] = "Parent.ID";
            ViewData["UploadUrl"] = Url.Action<ImageController>(i => i.Upload("category", false));
            ViewData["PhotoUrl"] = CategoryCommand.BuildThubmailPhotoUrl(category);

            return View(category);
        }

        [HttpPost]
        public ActionResult Create(ICategory category)
        {
            // Must run before the ModelState.IsValid check, so a failed Parent.Id binding does not
            // block the post.
            SetNullParent(category);

            if (ModelState.IsValid)
            {
                try
                {
                    CategoryEditor.Post(Actor, category);
                    TempData["Message"] = "Add category successfully";
                    return RedirectToIndex();
                }
                catch (Exception ex)
                {
                    ViewData["ErrorMessage"] = ex.Message;
                }
            }

            // A new category is not in the tree yet, so nothing is removed from the parent
            // choices.
            SetFormData(category, null);
            return View(category);
        }

        /// <summary>
        /// When the posted Parent.Id produced binding errors, drops those errors and clears Parent,
        /// so the category is saved as top-level rather than rejected.
        /// </summary>
        void SetNullParent(ICategory category)
        {
            var parentIdModelState = ModelState["Parent.Id"];
            if (parentIdModelState != null && parentIdModelState.Errors.Count > 0)
            {
                ModelState.Remove("Parent.Id");
                category.Parent = null;
            }
        }

        #endregion

        #region Edit methods

        public ActionResult Edit(int id)
        {
            var firstLevelCategories = Actor.QueryCategories().Where(c => c.Parent == null);
            var category = Actor.QueryCategories().FirstOrDefault(i => i.Id == id);
            // An unknown id renders the NotFound view instead of the editor.
            if (category == null) return View("NotFound");
            // Passing the category itself as removeCategory hides it, and with it its whole
            // subtree, from the parent choices, because CreateBindingCategories filters before
            // recursing.
            ViewData["BindingCategories"] = CreateBindingCategories(firstLevelCategories, category.Parent != null ? new ICategory[] { category.Parent } : null, category);
            ViewData["CategoryContainerID"] = "Parent.ID";
            ViewData["UploadUrl"] = Url.Action<ImageController>(i => i.Upload("category", false));
            ViewData["PhotoUrl"] = CategoryCommand.BuildThubmailPhotoUrl(category);

            return View(category);
        }

        [HttpPost]
        public ActionResult Edit(ICategory category)
        {
            SetNullParent(category);

            if (ModelState.IsValid)
            {
                try
                {
                    CategoryEditor.Put(Actor, category);
                    TempData["Message"] = "Update category successfully";
                    return RedirectToIndex();
                }
                catch (Exception ex)
                {
                    ViewData["ErrorMessage"] = ex.Message;
                }
            }
            // Uses the same exclusion as the Edit page, so the redisplayed form does not offer the
            // category or its descendants as a parent.
            SetFormData(category, category);
            return View(category);
        }

        #endregion

        #region Delete method

        [HttpPost]
        public ActionResult Delete(ICategory category)
        {
            try
            {
                CategoryEditor.Delete(Actor, category);
                TempData["Message"] = "Delete category successfully";
            }
            catch (Exception ex)
            {
                TempData["ErrorMessage"] = ex.Message;
            }

            // Redirects on both success and failure; TempData carries the message to the list.
            return RedirectToIndex();
        }

        #endregion

        #region ChangeParent method

        [HttpPost]
        public ActionResult ChangeParent(ICategory category, int? parentId)
        {
            try
            {
                // The new parent is a stub with only the Id set; without a parentId, MoveTo
                // receives null.
                if (parentId.HasValue)
                {
                    var parentCategory = ObjectContainer.CreateInstance<ICategory>();
                    parentCategory.Id = parentId.Value;
                    category.MoveTo(parentCategory);
                }
                else
                {
                    category.MoveTo(null);
                }

                TempData["Message"] = "Move category successfully";
            }
            catch (Exception ex)
            {
                // Failures go through TempData because this action redirects in both cases.
                TempData["ErrorMessage"] = ex.Message;
            }

            return RedirectToIndex();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The form data of Create and Edit, for a form shown again after a failed post.
        /// </summary>
        void SetFormData(ICategory category, ICategory removeCategory)
        {
            ViewData["BindingCategories"] = CreateBindingCategories(Actor.QueryCategories().Where(c => c.Parent == null), category.Parent != null ? new ICategory[] { category.Parent } : null, removeCategory);
            ViewData["CategoryContainerID"] = "Parent.ID";
            ViewData["UploadUrl"] = Url.Action<ImageController>(i => i.Upload("category", false));
            ViewData["PhotoUrl"] = CategoryCommand.BuildThubmailPhotoUrl(category);
        }

        IEnumerable<BindingCategory> CreateBindingCategories(IEnumerable<ICategory> categories, IEnumerable<ICategory> selectedCategories, ICategory removeCategory = null)
        {
            // Count() runs the query here; a null or empty set ends the recursion with an empty
            // result.
            if (categories != null && categories.Count() > 0)
            {
                if (removeCategory != null)
                {
                    // Filtering at each level removes the node with that Id wherever it sits in
                    // the tree, and because its children are reached only through it, they
                    // disappear too.
                    categories = categories.Where(c => c.Id != removeCategory.Id);
                }
                // The projections are lazy, so nodes and their children are built only when the
                // result is enumerated.
                if (selectedCategories == null || selectedCategories.Count() == 0) return categories.Select(c => new BindingCategory()
                                                                            {
                                                                                ID = c.Id,
                                                                                Name = c.Name,
                                                                                Selected = "",
                                                                                Children = CreateBindingCategories(c.Children, selectedCategories, removeCategory)
                                                                            });

                return categories.Select(c => new BindingCategory()
                {
                    ID = c.Id,
                    Name = c.Name,
                    Selected = selectedCategories.Where(sc => sc.Id == c.Id).Count() > 0 ? "checked" : "",
                    Children = CreateBindingCategories(c.Children, selectedCategories, removeCategory)
                });
            }
            else
            {
                return Enumerable.Empty<BindingCategory>();
            }
        }

        #endregion
    }
}
