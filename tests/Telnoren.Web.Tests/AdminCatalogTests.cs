/*
 * Builds a product type through the settings form, with one required custom field and one
 * variation, then creates a product of that type through the product form. The tests then check
 * the saved edit page, the order product search and two refusals on edit. CreateProduct is shared:
 * the feedback tests call it to get a product's edit url and its sale item id. Ids the product
 * form needs are scraped from the rendered HTML by Value. The posted field names must therefore
 * match the form's input names exactly.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// Product types and products.
    /// </summary>
    [Collection(Site.Name)]
    public class AdminCatalogTests
    {
        private readonly Browser admin;

        public AdminCatalogTests()
        {
            admin = Browser.SignedIn();
        }

        /// <summary>
        /// Returns the value attribute of the input with the given name, relying on name coming
        /// directly before value in the markup; when no input matches, Groups[1].Value is the empty
        /// string.
        /// </summary>
        private static string Value(string html, string name)
        {
            return Regex.Match(html, "name=\"" + Regex.Escape(name) + "\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>
        /// A product type with the custom field Material (required) and the variation Size (S, M),
        /// and a product of it with one sale item; answers the product's edit page.
        /// </summary>
        public static string CreateProduct(Browser admin, out string saleItemId)
        {
            var typeName = Catalog.Unique("type");
            // Collections are posted in index style: X.index lists an element's index and
            // X[i].Prop carries its fields. Selections holds the variation's choices one per line,
            // so S\nM gives the two options S and M.
            Assert.Equal(302, (int)admin.Post("/commerce/settings/producttypes/Create", "Id", "0", "Name", typeName, "IsEnable", "true",
                "CustomFields.index", "0", "CustomFields[0].Name", "Material", "CustomFields[0].DataFormat", "0", "CustomFields[0].WebControl", "Textbox",
                "CustomFields[0].ValidationRules.index", "0", "CustomFields[0].ValidationRules[0].Validator", "Required", "CustomFields[0].ValidationRules[0].ErrorMessage", "Needed",
                "Variations.index", "0", "Variations[0].Name", "Size", "Variations[0].DataFormat", "0", "Variations[0].WebControl", "DropdownList",
                "Variations[0].Selections", "S\nM").Status);
            var typeId = admin.IdOf("/commerce/settings/producttypes", typeName);
            var form = admin.Get("/commerce/products/Create?productTypeId=" + typeId).Html;
            // The create form for the new type must already offer the M option, which shows the
            // Selections text was split into choices.
            Assert.Matches("<option ?>M</option>", form);

            var name = Catalog.Unique("product");
            // The sale item is posted under index 1, the index SaleItems.index names. Its
            // variation id is read from the row the create form renders under index 999999, and
            // the custom field id from the form's field 0.
            var created = admin.Post("/commerce/products/Create", "Id", "0", "ProductType.Id", typeId, "Name", name, "Weight", "0.5",
                "CustomFields[0].Id", "0", "CustomFields[0].CustomField.Id", Value(form, "CustomFields[0].CustomField.Id"), "CustomFields[0].Name", "Clay",
                "SaleItems.index", "1", "SaleItems[1].Id", "0", "SaleItems[1].SKU", name + "-S", "SaleItems[1].RetailPrice", "7.5", "SaleItems[1].Stock", "10",
                "SaleItems[1].ProductVariations.index", "0", "SaleItems[1].ProductVariations[0].Id", "0",
                "SaleItems[1].ProductVariations[0].Variation.Id", Value(form, "SaleItems[999999].ProductVariations[0].Variation.Id"),
                "SaleItems[1].ProductVariations[0].Value", "S").Html;
            // The create answer is JSON carrying the url of the new product's edit page; the sale
            // item id is read from that page, where the saved item shows under index 0.
            var edit = Regex.Match(created, "\"url\":\"([^\"]*)\"").Groups[1].Value;
            saleItemId = Value(admin.Get(edit).Html, "SaleItems[0].Id");
            return edit;
        }

        [Fact]
        public void ProductOfANewTypeIsCreatedWithItsSaleItem()
        {
            string saleItemId;
            var edit = CreateProduct(admin, out saleItemId);
            var page = admin.Get(edit).Html;
            Assert.Contains("value=\"Clay\"", page);
            Assert.Contains("<option selected>S</option>", page);
            // Prices are shown with four decimals, so the posted 7.5 reads back as 7.5000.
            Assert.Contains("value=\"7.5000\"", page);
            // Searching products from the order form by the product's name must return the sale
            // item created above.
            Assert.Contains("\"SaleItemId\":" + saleItemId, admin.Get("/commerce/orders/SearchProducts?keyword=" + Value(page, "Name")).Html);
        }

        [Fact]
        public void BlankRequiredCustomFieldIsRefusedAndTheValueKept()
        {
            string saleItemId;
            var edit = CreateProduct(admin, out saleItemId);
            // Submit is given the freshly loaded edit page and the form's action, with one field
            // changed; blanking Material must bring back the ErrorMessage set on the type's
            // Required rule.
            Assert.Contains("Needed", admin.Get(edit).Submit(edit, "CustomFields[0].Name", "").Html);
            // The refused save leaves the stored value, so a fresh load still shows Clay.
            Assert.Contains("value=\"Clay\"", admin.Get(edit).Html);
            // A field that is no longer of the product's type is refused.
            Assert.Contains("The custom field cannot be found.", admin.Get(edit).Submit(edit, "CustomFields[0].CustomField.Id", "0").Html);
        }

        [Fact]
        public void ProductTypeWithoutNameIsRefused()
        {
            // No Name is posted. The refusal is recognized by the database's not-null message on
            // the name column, which appears with backslashed quotes as inside a JSON string.
            Assert.Contains("null value in column \\\"name\\\"", admin.Post("/commerce/settings/producttypes/Create", "Id", "0", "IsEnable", "true").Html);
        }
    }
}
