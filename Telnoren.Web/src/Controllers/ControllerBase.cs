/*
 * Fills ViewBag and ViewData with the shared page chrome: a login-dependent status bar, a brand
 * sidebar, a category search dropdown, footer links and a cart box. BindViewData runs the five
 * private binders in a fixed order, and the Select overloads set the current brand or category
 * along with a breadcrumb trail. OpenCart caches the cart in ViewData["Cart"], so the cart box and
 * any later caller in the same request share one cart object. The brand, category and cart
 * services are created directly in each method rather than resolved from the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Web.Mvc;
using Telnoren.IoC;
using Telnoren.Connect;
using Telnoren.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Services;

namespace Telnoren.Web.Controllers
{
    public class ControllerBase : Controller
    {
        /// <summary>
        /// Backing field for Actor, created on first read and then reused by this controller
        /// instance.
        /// </summary>
        private IVistor _Actor;
        protected IVistor Actor
        {
            get
            {
                if (_Actor == null)
                {
                    _Actor = new Vistor();
                }
                return _Actor;
            }
        }

        protected virtual void BindViewData()
        {
            BindStatusBar();
            BindSidebar();
            BindSearchBar();
            BindLinks();
            BindCartBox();
        }

        #region StatusBar, Sidebar & Searchbar

        private void BindStatusBar()
        {
            // The status bar view name is chosen by login state.
            ViewBag.StatusBar = Request.IsAuthenticated ? "StatusBar_Logged" : "StatusBar_Guest";

            if (Request.IsAuthenticated)
            {
                // The profile names are joined with a space, so two blank names give " ", which
                // counts as whitespace and falls back to user.Name.
                var user = ContextContainer.Current.Resolve<User>();
                var name = user.Profile.FirstName + " " + user.Profile.LastName;
                ViewBag.LoggedName = String.IsNullOrWhiteSpace(name) ? user.Name : name;
            }

            // Both branches build the same anonymous shape, so views can read the same four
            // properties; guests get "#" for Manage.
            ViewBag.StatusLinks = Request.IsAuthenticated
                                      ? new
                                          {
                                              LogOn = Url.Action<StatusController>(m => m.LogOn()),
                                              Register = Url.Action<RegisterController>(m => m.Index()),
                                              LogOff = Url.Action<StatusController>(m => m.LogOff()),
                                              Manage = Url.Action<AccountController>(m => m.Index()),
                                          }
                                      : new
                                          {
                                              LogOn = Url.Action<StatusController>(m => m.LogOn()),
                                              Register = Url.Action<RegisterController>(m => m.Index()),
                                              LogOff = Url.Action<StatusController>(m => m.LogOff()),
                                              Manage = "#"
                                          };
        }

        private void BindSidebar()
        {
            // The two ToArray calls materialize the brand list here, so the view enumerates a
            // fixed array rather than a deferred query.
            var brandService = new BrandService();
            var brands = from i in brandService.GetAllBrands()
                         select new { Name = i.Name, Id = i.Id };
            ViewBag.Brands = (from i in brands.ToArray()
                              select new
                                         {
                                             Text = i.Name,
                                             Url = Url.Action<BrandController>(m => m.Index(i.Id, null, null))
                                         })
                                            .ToArray();
        }

        /// <summary>
        /// A brand breadcrumb holds at most one entry; a null brand leaves the stack empty, last
        /// becomes -1, and the breadcrumb is empty.
        /// </summary>
        protected virtual void Select(IBrand brand)
        {
            ViewData["Brand"] = brand;
            var stack = new Stack<IBrand>();
            if (brand != null)
            {
                stack.Push(brand);
            }
            int last = stack.Count - 1;
            ViewBag.Breadcrumb = stack.Select((i, index) => new
                                 {
                                     Text = i.Name,
                                     Url = Url.Action<BrandController>(m => m.Index(i.Id, null, null)),
                                     Delimiter = index == last ? "" : ">"
                                 });
        }

        /// <summary>
        /// The parent chain is pushed from the selected node upward, and a Stack enumerates
        /// last-pushed first, so the trail runs from root to selection. For Phones under
        /// Electronics, the trail is Electronics with "&gt;" and then Phones with "".
        /// </summary>
        protected virtual void Select(ICategory category)
        {
            ViewData["Category"] = category;
            var stack = new Stack<ICategory>();
            var node = category;
            while (node != null)
            {
                stack.Push(node);
                node = node.Parent;
            }
            // Only the item at index last, the selected category, gets an empty delimiter.
            int last = stack.Count - 1;
            ViewBag.Breadcrumb = stack.Select((i, index) => new
                                             {
                                                 Text = i.Name,
                                                 Url = Url.Action<CategoryController>(m => m.Index(i.Id, null, null)),
                                                 Delimiter = index == last ? "" : ">"
                                             });
        }

        private void BindSearchBar()
        {
            ViewBag.SearchAction = Url.Action<SearchController>(m => m.Index(null, null, null, null));

            var items = new List<SelectListItem>();
            var categoryService = new CategoryService();
            // The walk starts only from root categories, because Enumerate adds every child under
            // its parent, and starting from non-roots as well would list children twice.
            foreach (var i in categoryService.GetAllCategories().Where(m => m.Parent == null))
            {
                Enumerate(i, "·", items);
            }
            ViewBag.SearchItems = items;
        }

        /// <summary>
        /// Depth-first pre-order: each category is added before its children, so the flat dropdown
        /// list keeps the tree order.
        /// </summary>
        private void Enumerate(ICategory category, string indent, List<SelectListItem> items)
        {
            items.Add(new SelectListItem { Text = indent + category.Name, Value = category.Id.ToString() });
            foreach (var child in category.Children)
            {
                // The indent grows by one mark at each level: depth 0 gets 1 dot, depth 1 gets 2,
                // depth 2 gets 3.
                Enumerate(child, indent + "·", items);
            }
        }

        #endregion

        #region Links

        private void BindLinks()
        {
            ViewBag.Links = new
            {
                About = Url.Action<ContentController>(m => m.About()),
                Contact = Url.Action<ContentController>(m => m.Contact()),
                Help = Url.Action<ContentController>(m => m.Help()),
                Privacy = Url.Action<ContentController>(m => m.Privacy()),
                Terms = Url.Action<ContentController>(m => m.Terms()),
            };
        }

        #endregion

        #region CartBox

        private void BindCartBox()
        {
            // Reading the item count goes through OpenCart, which may open the cart with
            // CartService on the first call.
            ViewBag.CartBox = new
                                  {
                                      Url = Url.Action<CartController>(m => m.Index()),
                                      Items = OpenCart().Items.Count
                                  };
        }

        protected virtual Cart OpenCart()
        {
            // The `as` cast yields null when the key is missing or holds something other than a
            // Cart, and in either case a newly opened cart replaces it.
            var cart = ViewData["Cart"] as Cart;
            if (cart == null)
            {
                var service = new CartService();
                ViewData["Cart"] = cart = service.OpenCart();
            }
            return cart;
        }

        #endregion
    }
}
