/*
 * Maps the Commerce area's admin urls onto its controllers, with a catch-all {action}/{id} route
 * for each section. Routes are tried in the order they are added and the first match wins. Each
 * fixed or deeper path is therefore registered above the route that would otherwise swallow it,
 * and the generic commerce/{controller} route comes last.
 */
using System.Web.Mvc;
using Telnoren.Commerce;

namespace Telnoren.Web.Areas.Commerce
{
    /// <summary>
    /// The admin area "Commerce" (registered by MvcApplication after the plug-ins' areas). The urls
    /// are those of the admin menu (Web/UI/Menu.cs); the "menu" token names the menu entry a page
    /// belongs to. Product lists of one brand or category carry no token, so the menu matches their
    /// own path and opens that brand or category.
    /// </summary>
    public class CommerceAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            // MVC uses this name to find the area's views under Areas/Commerce and to mark the
            // routes registered below as belonging to the area.
            get { return "Commerce"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // This route must come before Commerce_brands, which would also match
            // "commerce/products/brands/7/products" as action "7" with id "products". Because of
            // the \d+ constraint, a non-numeric id such as "x/products" goes on to
            // Commerce_brands.
            context.MapRoute("Commerce_brand_products", "commerce/products/brands/{id}/products",
                new { controller = "Brand", action = "Products" }, new { id = @"\d+" });
            // This route must come before Commerce_products, which would read
            // "commerce/products/brands/edit" as action "brands" with id "edit".
            context.MapRouteEx("Commerce_brands", "commerce/products/brands/{action}/{id}",
                new { controller = "Brand", action = "Index", id = UrlParameter.Optional }, "/commerce/products/brands");
            // The menu writes the path of parent ids before the id, e.g. "4-7/products" (id 7).
            context.MapRoute("Commerce_category_products", "commerce/products/categories/{id}/products",
                new { controller = "Category", action = "Products" }, new { id = @"\d+" });
            // The segment needs a dash, so "7/products" is taken by the route above. Routing
            // matches the dash from the right, so "4-9-7/products" gives parents "4-9" and id 7.
            context.MapRoute("Commerce_subcategory_products", "commerce/products/categories/{parents}-{id}/products",
                new { controller = "Category", action = "Products" }, new { parents = @"[\d-]+", id = @"\d+" });
            context.MapRouteEx("Commerce_categories", "commerce/products/categories/{action}/{id}",
                new { controller = "Category", action = "Index", id = UrlParameter.Optional }, "/commerce/products/categories");
            context.MapRouteEx("Commerce_products", "commerce/products/{action}/{id}",
                new { controller = "Product", action = "Index", id = UrlParameter.Optional }, "/commerce/products");
            context.MapRouteEx("Commerce_orders", "commerce/orders/{action}/{id}",
                new { controller = "Order", action = "Index", id = UrlParameter.Optional }, "/commerce/orders");
            // This fixed path sits above Commerce_promotions, which would otherwise match it as
            // action "extensions", so the page gets its own menu path.
            context.MapRouteEx("Commerce_promotion_extensions", "commerce/shop/promotions/extensions",
                new { controller = "PromotionRule", action = "Extensions" }, "/commerce/shop/promotions/extensions");
            context.MapRouteEx("Commerce_promotions", "commerce/shop/promotions/{action}/{id}",
                new { controller = "PromotionRule", action = "Index", id = UrlParameter.Optional }, "/commerce/shop/promotions");
            // Limited to the controller's actions, so the payment add-ins' own pages below
            // commerce/shop/payments/ stay theirs.
            context.MapRouteEx("Commerce_payments", "commerce/shop/payments/{action}/{name}",
                new { controller = "Payment", action = "Index", name = UrlParameter.Optional },
                new { action = "index|edit|settings|sync" }, "/commerce/shop/payments");
            context.MapRouteEx("Commerce_shippings", "commerce/shop/shippings/{action}/{id}",
                new { controller = "Shipping", action = "Index", id = UrlParameter.Optional }, "/commerce/shop/shippings");
            context.MapRouteEx("Commerce_taxes", "commerce/shop/taxes/{action}/{id}",
                new { controller = "Tax", action = "Index", id = UrlParameter.Optional }, "/commerce/shop/taxes");
            context.MapRouteEx("Commerce_customers", "commerce/customers/{action}/{id}",
                new { controller = "Customer", action = "Index", id = UrlParameter.Optional }, "/commerce/customers");
            context.MapRouteEx("Commerce_supports", "commerce/services/supports/{action}/{id}",
                new { controller = "SupportTicket", action = "Index", id = UrlParameter.Optional }, "/commerce/services/supports");
            context.MapRouteEx("Commerce_questions", "commerce/services/questions/{action}/{id}",
                new { controller = "ProductQuestion", action = "Index", id = UrlParameter.Optional }, "/commerce/services/questions");
            context.MapRouteEx("Commerce_reviews", "commerce/services/reviews/{action}/{id}",
                new { controller = "ProductReview", action = "Index", id = UrlParameter.Optional }, "/commerce/services/reviews");
            // This route must come before Commerce_settings, which would match
            // "commerce/settings/producttypes/edit" as action "producttypes".
            context.MapRouteEx("Commerce_producttypes", "commerce/settings/producttypes/{action}/{id}",
                new { controller = "ProductType", action = "Index", id = UrlParameter.Optional }, "/commerce/settings/producttypes");
            context.MapRouteEx("Commerce_settings", "commerce/settings/{action}/{id}",
                new { controller = "Setting", action = "Index", id = UrlParameter.Optional }, "/commerce/settings/index");
            // Fallback for the area's other controllers. The controller must appear in the url,
            // and because this route is last, it receives only urls that no route above matched.
            context.MapRoute("Commerce_default", "commerce/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional });
        }
    }
}
