/*
 * Builds HTML drop-down lists for MVC views from commerce data: categories as an indented tree,
 * brands, product types, validators, promotions, support statuses and countries. Most helpers
 * create a ServiceHost, run a query sorted by name, turn each row into a SelectListItem with a
 * Selected flag, and render it with DropDownList or DropDownListFor. The category helpers share
 * the recursive BuildSelectListItems, which starts at root categories and walks down through their
 * children. The multi-select variants add a multiple attribute and append a script that attaches
 * dropdownchecklist to the element whose id is the given name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using Telnoren.Commerce;
using System.Web.Script.Serialization;
using Telnoren.IoC;
using Telnoren.Commerce.Contexts.Categories;
using Telnoren.Commerce.Contexts.Brands;
using Telnoren.Commerce.Contexts.ProductTypes;
using Telnoren.Commerce.Contexts.Countries;

namespace Telnoren.Web.Areas.Commerce.Web.UI
{
    public static class Selector
    {
        [Obsolete]
        public static MvcHtmlString SelectorFor<T>(this HtmlHelper htmlHelper, string name, object htmlAttributes = null)
            where T : ICategory
        {
            var host = new ServiceHost();

            // Only root categories start the walk. Descendants are added by BuildSelectListItems
            // right after their parent, so the flat list keeps tree order.
            var query = host.QueryCategories().Where(i => i.Parent == null).OrderBy(i => i.Name);

            List<SelectListItem> list = new List<SelectListItem>();

            // The leading option has an empty value and no text, so the form can post no category.
            list.Add(new SelectListItem { Value = "" });

            // The empty list marks no option as selected.
            List<ICategory> selecteds = new List<ICategory> { };

            foreach (var category in query)
            {
                list.AddRange(BuildSelectListItems(category, selecteds, "·"));
            }

            return htmlHelper.DropDownList(name, list, htmlAttributes);
        }

        [Obsolete]
        public static MvcHtmlString SelectorFor<TProperty>(this HtmlHelper<ICategory> htmlHelper,
        Expression<Func<ICategory, TProperty>> expression)
        {
            var host = new ServiceHost();

            var query = host.QueryCategories().Where(i => i.Parent == null).OrderBy(i => i.Name);

            List<SelectListItem> list = new List<SelectListItem>();

            list.Add(new SelectListItem { Value = "" });

            List<ICategory> selecteds = new List<ICategory> { };

            // A root category has no parent, so no option is preselected for it.
            if (htmlHelper.ViewData.Model.Parent != null)
            {
                selecteds.Add(htmlHelper.ViewData.Model.Parent);
            }

            foreach (var category in query)
            {
                list.AddRange(BuildSelectListItems(category, selecteds, "·"));
            }

            return htmlHelper.DropDownListFor(expression, list);
        }

        [Obsolete]
        public static MvcHtmlString MultiSelectorFor(this HtmlHelper<IProduct> htmlHelper, 
        Expression<Func<IProduct, IQueryable<ICategory>>> expression)
        {
            // The model's categories become the selected set, and the control is rendered under
            // the fixed name "CategoryList".
            return MultiSelectorFor(htmlHelper, "CategoryList",htmlHelper.ViewData.Model.Categories.ToList());
        }

        [Obsolete]
        public static List<SelectListItem> BuildCategories(IEnumerable<ICategory> selecteds)
        {
            // Returns the same indented tree as the selectors but without an empty leading option,
            // for callers that render the list themselves.
            var host = new ServiceHost();

            var query = host.QueryCategories().Where(i => i.Parent == null).OrderBy(i => i.Name);

            List<SelectListItem> list = new List<SelectListItem>();

            foreach (var category in query)
            {
                list.AddRange(BuildSelectListItems(category, selecteds, "·"));
            }

            return list;
        }

        [Obsolete]
        public static MvcHtmlString MultiSelectorFor(this HtmlHelper htmlHelper, string name, IEnumerable<ICategory> selecteds)
        {
            var host = new ServiceHost();

            var query = host.QueryCategories().Where(i => i.Parent == null).OrderBy(i => i.Name);

            List<SelectListItem> list = new List<SelectListItem>();

            foreach (var category in query)
            {
                list.AddRange(BuildSelectListItems(category, selecteds, "·"));
            }

            // The multiple attribute turns the select into a multi-select, and options marked
            // Selected start checked.
            var multiSelectList = htmlHelper.DropDownList(name, list, new { multiple = "multiple"});

            // Doubled braces are literal braces in string.Format, and {0} puts the name into an id
            // selector. This lets the dropdownchecklist plugin attach to this select once the page
            // is ready.
            var jquerySelectAll = string.Format("<script type=text/javascript>$(document).ready(function(){{$('#{0}').dropdownchecklist(); }})</script>", name);

            return MvcHtmlString.Create(multiSelectList.ToHtmlString() + jquerySelectAll);
        }

        /// <summary>
        /// Adds item, then recursively adds all its descendants, sorted by name, with each level
        /// one "·" deeper. For example, root A with child B and grandchild C gives "·A", "··B",
        /// "···C". Selection is matched by Id, and a null selecteds selects nothing.
        /// </summary>
        private static List<SelectListItem> BuildSelectListItems(ICategory item, 
        IEnumerable<ICategory> selecteds, string indent)
        {
            var result = new List<SelectListItem>();

            result.Add(new SelectListItem
            {
                Text = indent + item.Name,
                Value = item.Id.ToString(),
                Selected = (selecteds != null) && selecteds.Any(i => i.Id == item.Id)
            });

            // Sorting each level keeps siblings alphabetical while children stay directly after
            // their parent.
            var children = item.Children.OrderBy(i => i.Name);

            foreach (var child in children)
            {
                result.AddRange(BuildSelectListItems(child, selecteds, indent + "·"));
            }

            return result;
        }

        [Obsolete]
        public static MvcHtmlString SelectorFor(this HtmlHelper html,
            string name, IBrand selected, object htmlAttributes = null,
            bool allowNull = false)
        {
            var host = new ServiceHost();
            var brands = host.QueryBrands().OrderBy(i => i.Name).ToList();

            // With no brand given, selectedId is -1, and an option is marked only if a brand has
            // that id.
            int selectedId = (selected == null) ? -1 : selected.Id;

            List<SelectListItem> list = new List<SelectListItem>();
            foreach (var item in brands)
            {
                list.Add(new SelectListItem
                {
                    Text = item.Name,
                    Value = item.Id.ToString(),
                    Selected = item.Id == selectedId
                });
            }

            if (allowNull)
            {
                // The blank option is inserted after the loop, so it sits first without affecting
                // the name order of the brands.
                list.Insert(0, new SelectListItem
                {
                    Text = "",
                    Value = ""
                });
            }

            return html.DropDownList(name, list, htmlAttributes);
        }

        [Obsolete]
        public static MvcHtmlString Validators(this HtmlHelper htmlHelper, string name)
        {
            var validators = ObjectContainer.CreateInstances<Telnoren.Commerce.AddIn.IValidator>(null);

            // Each option uses the validator's Name as both its text and its value.
            var selectList = validators.Select(i => new SelectListItem { Text = i.Name, Value = i.Name });

            var result = htmlHelper.DropDownList(name, selectList);

            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

            // The script sets the plugin's default validators to a JavaScript array of objects,
            // each serialized with the validator's Name and Parameters.
            var script = @"<script type=text/javascript>$.fn.validationrule.defaults.validators = [";
            List<string> json = new List<string>();

            foreach (var validator in validators)
            {
                json.Add(serializer.Serialize(new { Name = validator.Name, Parameters = validator.GetParameters() }));
            }

            // Joining with ", " gives a valid array literal, and no validators gives an empty
            // array.
            script += string.Join(", ", json.ToArray());

            script += "];</script>";

            return MvcHtmlString.Create(result.ToHtmlString() + script);
        }

        [Obsolete]
        public static MvcHtmlString SelectorFor(this HtmlHelper<IPromotionRule> html,
            Expression<Func<IPromotionRule, string>> expression, object htmlAttributes = null)
        {
            // Promotions are projected to Name and HeadLine. SelectList uses Name as the value and
            // HeadLine as the text, and the expression's current value decides the selection.
            var promotions = from i in ObjectContainer.CreateInstances<Telnoren.Commerce.AddIn.IPromotion>(null)
                          select new { Name = i.Name, HeadLine = i.HeadLine };


            return html.DropDownListFor(expression, new SelectList(promotions, "Name", "HeadLine"), htmlAttributes);
        }

        [Obsolete]
        public static MvcHtmlString SelectorFor(this HtmlHelper html,
          string name, IProductType selected, object htmlAttributes = null, bool allowNull = false
           )
        {
            var host = new ServiceHost();
            // Only enabled product types are offered, ordered by name.
            var list = host.QueryProductTypes().Where(i => i.IsEnable).OrderBy(i => i.Name).ToList();

            // SelectList compares the selected value with each option's value, so the id is given.
            var selectList = new SelectList(list, "Id", "Name", (selected == null) ? null : (object)selected.Id).ToList();

            if (allowNull)
            {
                // Inserting at index 0 of the materialised list puts the blank choice before the
                // first product type.
                selectList.Insert(0, new SelectListItem { Value = "", Text = "" });
            }

            return html.DropDownList(name, selectList, htmlAttributes);
        }

        private static MvcHtmlString MultiSelectorFor(this HtmlHelper htmlHelper, string name, IEnumerable<IProductType> selecteds)
        {
            var host = new ServiceHost();

            var query = host.QueryProductTypes().Where(i => i.IsEnable).OrderBy(i => i.Name);

            List<SelectListItem> list = new List<SelectListItem>();
            foreach (var productType in query)
            {
                var item = new SelectListItem();
                item.Value = productType.Id.ToString();
                item.Text = productType.Name;
                // Matching is by Id, so the selected product types need not be the same instances
                // as the ones queried.
                item.Selected = selecteds.Any(n => n.Id == productType.Id);
                list.Add(item);
            }

            // Renders as a multi-select in the same way as the category multi-selector, with the
            // checklist script appended.
            var multiSelectList = htmlHelper.DropDownList(name, list, new { multiple = "multiple" });

            var jquerySelectAll = string.Format("<script type=text/javascript>$(document).ready(function(){{$('#{0}').dropdownchecklist(); }})</script>", name);

            return MvcHtmlString.Create(multiSelectList.ToHtmlString() + jquerySelectAll);
        }

        [Obsolete]
        public static MvcHtmlString SelectorFor(this HtmlHelper<IQueryable<ISupportTicket>> htmlHelper,
        string name, SupportStatus value, object htmlAttributes = null)
        {
            // Each enum member becomes an option whose value is its integer and whose text is its
            // name. The passed status is selected by comparing it against those integers.
            var selectList = new SelectList(Enum.GetValues(typeof(SupportStatus)).Cast<SupportStatus>().Select
            (e => new { Value = (int)e, Text = e.ToString() }), "Value", "Text",
            (int)value);

            return htmlHelper.DropDownList(name, selectList, htmlAttributes);
        }

        [Obsolete]
        public static MvcHtmlString SelectorFor(this HtmlHelper html, string name, ICountry selected, bool allowNull = true)
        {
            var host = new ServiceHost();
            // A null country becomes an empty code, which matches only a country whose code is
            // empty.
            var selectedCode = (selected == null) ? "" : selected.CountryCode;

            var countries = host.QueryCountries().OrderBy(i => i.CountryName);

            // Selection is set on each item by comparing country codes.
            var list = countries.Select(i => new SelectListItem
                {
                    Value = i.CountryCode,
                    Text = i.CountryName,
                    Selected = (selectedCode == i.CountryCode)
                }).ToList();

            if (allowNull)
            {
                list.Insert(0, new SelectListItem { Text = "", Value = "" });
            }

            // Unlike the brand and product type selectors, this one passes no htmlAttributes, and
            // allowNull defaults to true.
            return html.DropDownList(name, list);
        }

    }
}
