/*
 * Renders the Commerce area's navigation as nested HTML lists through the MenuFor extension on
 * HtmlHelper. MenuFor picks a selection key, either the "menu" route data token or the request
 * path, then builds a fixed tree of MenuItem objects and hands each top item to BuildItem, which
 * recurses. An item counts as selected when the key contains its Name, and only selected items
 * render their children, so the menu opens only along the selected path. The brand and category
 * branches fill their children on first read from the Commerce visitor queries, so those queries
 * run only when their branch is selected. The tree is built anew on each call, so those cached
 * lists last for one render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts;
using Telnoren.Commerce.Services;
using Telnoren.Globalization;

namespace Telnoren.Web.Areas.Commerce.Web.UI
{
    public static class Menu
    {
        /// <summary>
        /// Node of the menu tree: Name is the match key tested against the selection string, Url is
        /// the link target, Text is the label and ClassName is the CSS class of its li. SubMenus
        /// are rendered only while this node is selected.
        /// </summary>
        public class MenuItem
        {
            public virtual List<MenuItem> SubMenus { get; set; }
            public virtual string Name { get; set; }
            public string Text { get; set; }
            public virtual string Url { get; set; }
            public string ClassName { get; set; }
            /// <summary>
            /// Case-insensitive substring test, so every ancestor whose Name is a prefix of the
            /// path matches too. For "/commerce/shop/payments/edit", both "/commerce/shop/" and
            /// "/commerce/shop/payments" are selected. A Name ending in "/" does not match the bare
            /// path without it, such as "/commerce/shop".
            /// </summary>
            public virtual bool HasSelected(string url)
            {
                return url.IndexOf(this.Name, StringComparison.OrdinalIgnoreCase) > -1;
            }
        }

        /// <summary>
        /// Category node whose Name grows by one "id-" segment per tree level; both its link and
        /// its selection test are derived from that Name.
        /// </summary>
        public class CategoryMenuItem : MenuItem
        {
            private ServiceHost Host = new ServiceHost();

            /// <summary>
            /// Cache filled by the first read of SubMenus; it stays null until then.
            /// </summary>
            List<MenuItem> _SubMenus;
            public ICategory Category { get; set; }
            /// <summary>
            /// When no Url is given, it is derived from Name on first read and stored, so a later
            /// set still replaces the derived value.
            /// </summary>
            public override string Url
            {
                get
                {
                    if (base.Url == null)
                    {
                        // Example: Name "/commerce/products/categories/4-7-" drops its trailing
                        // "-" and gives "/commerce/products/categories/4-7/products".
                        if (Name.EndsWith("-"))
                        {
                            base.Url = Name.Substring(0, Name.Length - 1) + "/products";
                        }
                        else
                        {
                            base.Url = Name + "/products";
                        }
                    }
                    return base.Url;
                }
                set
                {
                    base.Url = value;
                }
            }
            /// <summary>
            /// The top category node has no Category and falls back to the base Name match; each
            /// child matches on its own id in the path.
            /// </summary>
            public override bool HasSelected(string url)
            {
                if (Category == null)
                {
                    return base.HasSelected(url);
                }
                // The id must be one of the ids of the path ("categories/4-7/products" opens 4 and
                // 7), so id 1 does not match 12 or 21; the search is case-sensitive, unlike the
                // base match.
                return System.Text.RegularExpressions.Regex.IsMatch(url, "commerce/products/categories/(\\d+-)*" + Category.Id + "[-/]");
            }
            public override List<MenuItem> SubMenus
            {
                get
                {
                    // The root node (Category null) lists the categories without a parent, while a
                    // child node lists its Category's Children; either list is sorted by name and
                    // cached.
                    if (this._SubMenus == null)
                    {
                        //children
                        var children = Category == null ? Telnoren.Commerce.Contexts.Categories.VistorBehavior.QueryCategories(Host).Where(i => i.Parent == null) : Category.Children;

                        // A child's Name: under "/commerce/products/categories" a "/" is inserted,
                        // giving ".../categories/4-", and under ".../categories/4-" the id is
                        // appended directly, giving ".../categories/4-7-". Text shows the name
                        // with the product count, such as "Shoes(12)".
                        this._SubMenus = children.OrderBy(i => i.Name).Select(i => new CategoryMenuItem()
                        {
                            Category = i,
                            Name = (Name.EndsWith("/") || Name.EndsWith("-")) ? Name + i.Id.ToString() + "-" : Name + "/" + i.Id.ToString() + "-",
                            Text = i.Name + "(" + i.Products.Count() + ")",
                            ClassName = "Product"
                        }).OfType<MenuItem>().ToList();
                    }
                    return this._SubMenus;
                }
                set
                {
                    this._SubMenus = value;
                }
            }
        }

        /// <summary>
        /// Node whose children are all brands, each one a plain leaf.
        /// </summary>
        public class BrandMenuItem : MenuItem
        {
            private ServiceHost Host = new ServiceHost();

            List<MenuItem> _SubMenus;
            public override List<MenuItem> SubMenus
            {
                get
                {
                    if (this._SubMenus == null)
                    {
                        // Each brand child uses the same path for Name and Url, so it is selected
                        // while the path contains its products address. Its empty SubMenus keeps
                        // BuildItem from rendering children. Brand 1's key ".../brands/1/products"
                        // is not a substring of ".../brands/12/products", so these ids do not
                        // collide.
                        _SubMenus = Telnoren.Commerce.Contexts.Brands.VistorBehavior.QueryBrands(Host).OrderBy(i => i.Name).Select(i => new MenuItem()
                        {
                            Name = "/commerce/products/brands/" + i.Id.ToString() + "/products",
                            Text = i.Name + "(" + i.Products.Count() + ")",
                            ClassName = "",
                            Url = "/commerce/products/brands/" + i.Id.ToString() + "/products",
                            SubMenus = new List<MenuItem>()
                        }).ToList();
                    }
                    return this._SubMenus;
                }
                set
                {
                    this._SubMenus = value;
                }
            }
        }

        /// <summary>
        /// Extension entry point that returns the whole menu as an MvcHtmlString, so the view
        /// writes it without escaping it again.
        /// </summary>
        public static System.Web.Mvc.MvcHtmlString MenuFor(this System.Web.Mvc.HtmlHelper html)
        {
            string url = string.Empty;
            // A "menu" data token on the matched route sets the selection key in place of the
            // path, so a route can select an item whose Name does not appear in its own address.
            if (html.ViewContext.RequestContext.RouteData.DataTokens.ContainsKey("menu"))
            {
                url = html.ViewContext.RequestContext.RouteData.DataTokens["menu"].ToString();
            }
            else
            {
                // The path of the address, without host, port and query, is matched; Names are
                // paths, so matching relies on substring search.
                url = html.ViewContext.HttpContext.Request.Url.AbsolutePath;
            }
            // Top-level sections. Every plain node gets an explicit SubMenus list, because
            // BuildItem reads Count on it once the node is selected. Url can differ from Name:
            // Shop links to promotions and Service to supports, while the shorter Name keeps the
            // section open for all its sub-pages.
            var items = new List<MenuItem>(){
                new MenuItem(){
                    Name = "/commerce/products", Text = "Products".Localize(), ClassName="Product"
                    , Url="/commerce/products",
                    SubMenus = new List<MenuItem>(){ 
                        new BrandMenuItem(){
                            Name = "/commerce/products/brands"
                            , Text = "Brands".Localize()
                            , ClassName = "Brand"
                            , Url = "/commerce/products/brands"
                        }
                        ,new CategoryMenuItem(){
                            Name = "/commerce/products/categories"
                            , Text = "Categories".Localize()
                            , ClassName = "Category"
                            , Url = "/commerce/products/categories"
                        }
                    }
                },
                new MenuItem(){Name = "/commerce/orders", Text = "Orders".Localize(), ClassName="Order"
                    , Url="/commerce/orders",
                    SubMenus = new List<MenuItem>(){}
                    },
                new MenuItem(){Name = "/commerce/shop/", Text = "Shop".Localize(),ClassName="Shop"
                    , Url="/commerce/shop/promotions",
                    SubMenus = new List<MenuItem>(){ 
                        new MenuItem(){
                            // Promotions is selected on every promotions page, which opens its
                            // Extensions child. Extensions itself is marked current only when the
                            // path contains "/commerce/shop/promotions/extensions".
                            Name = "/commerce/shop/promotions"
                            , Text = "Promotions".Localize()
                            , ClassName = "PromotionRule"
                            , Url = "/commerce/shop/promotions"
                            , SubMenus = new List<MenuItem>(){
                                new MenuItem(){
                                    Name = "/commerce/shop/promotions/extensions"
                                    , Text = "Extensions".Localize()
                                    , ClassName = "Extensions"
                                    , Url = "/commerce/shop/promotions/extensions"
                                    , SubMenus = new List<MenuItem>()
                                }
                            }
                        }
                        ,new MenuItem(){
                                    Name = "/commerce/shop/payments"
                                    , Text = "Payments".Localize()
                                    , ClassName = "Payment"
                                    , Url = "/commerce/shop/payments"
                                    , SubMenus = new List<MenuItem>()
                                }
                                ,new MenuItem(){
                                    Name = "/commerce/shop/shippings"
                                    , Text = "Shippings".Localize()
                                    , ClassName = "Shipping"
                                    , Url = "/commerce/shop/shippings"
                                    , SubMenus = new List<MenuItem>()
                                }
                                ,new MenuItem(){
                                    Name = "/commerce/shop/taxes"
                                    , Text = "Taxes".Localize()
                                    , ClassName = "Tax"
                                    , Url = "/commerce/shop/taxes"
                                    , SubMenus = new List<MenuItem>()
                                }
                    }
                },
                new MenuItem(){
                    Name = "/commerce/customers", Text = "Customers".Localize(), 
                     ClassName="Customers", Url="/commerce/customers",
                    SubMenus = new List<MenuItem>(){ }
                },
                new MenuItem(){
                    Name = "/commerce/services", Text = "Service".Localize(), 
                     ClassName="Service", Url="/commerce/services/supports",
                    SubMenus = new List<MenuItem>() {
                      new MenuItem(){
                            Name = "/commerce/services/supports", Text = "Support tickets".Localize()
                            , ClassName = "SupportTicket", Url = "/commerce/services/supports"
                            , SubMenus = new List<MenuItem>()
                        }
                      ,new MenuItem(){
                            Name = "/commerce/services/questions", Text = "Questions".Localize()
                            , ClassName = "ProductQuestion", Url = "/commerce/services/questions"
                            , SubMenus = new List<MenuItem>()
                        }
                      ,new MenuItem(){
                            Name = "/commerce/services/reviews", Text = "Reviews".Localize()
                            , ClassName = "ProductReview", Url = "/commerce/services/reviews"
                            , SubMenus = new List<MenuItem>()
                        }
                    }
                },
                new MenuItem(){
                    Name = "/commerce/settings", Text = "System".Localize(), 
                     ClassName="System", Url="/commerce/settings/index",
                    SubMenus = new List<MenuItem>() {
                        new MenuItem(){
                            Name = "/commerce/settings/index", Text = "Settings".Localize()
                            , ClassName = "Settings", Url = "/commerce/settings/index"
                            , SubMenus = new List<MenuItem>()
                        }
                        ,new MenuItem(){
                            Name = "/commerce/settings/producttypes", Text = "Product types".Localize()
                            , ClassName = "producttypes", Url = "/commerce/settings/producttypes"
                            , SubMenus = new List<MenuItem>()
                        }
                    }
                }

            };
            // Built by string concatenation; each BuildItem call returns one complete li element
            // with any nested list inside it.
            string template = "<ul>";
            foreach (var item in items)
            {
                template += BuildItem(item, items, url);
            }
            template += "</ul>";
            return System.Web.Mvc.MvcHtmlString.Create(template);
        }

        /// <summary>
        /// Renders one li and, when the item is selected and has children, a nested ul, recursing
        /// into each child with the same selection key.
        /// </summary>
        private static string BuildItem(MenuItem item, List<MenuItem> items, string url)
        {
            bool hasSelected = item.HasSelected(url);
            // A selected item gets the class "current " before its own ClassName, giving for
            // example class='current Product'; the label is HTML-encoded.
            string template = "<li class='" + (hasSelected ? "current " : "") + (item.ClassName ?? "") + "' ><a href='" + item.Url + "' >" + System.Web.HttpUtility.HtmlEncode(item.Text) + "</a>";
            // The selection test comes first, so the SubMenus of an unselected item are never read
            // and its lazy brand or category lists are never queried.
            if (hasSelected && item.SubMenus.Count > 0)
            {
                template += "<ul>";
                foreach (var i in item.SubMenus)
                {
                    template += BuildItem(i, items, url);
                }
                template += "</ul>";
            }
            template += "</li>";
            return template;
        }
    }
}
