/*
 * Model binder for product types that builds the custom field and variation collections from the
 * raw posted form, one object per listed row index. Web controls and validators are picked by name
 * from all registered add-in instances, and each rule's parameters come from its validator and are
 * filled from the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.AddIn;
using Telnoren.IoC;

namespace Telnoren.Web.Areas.Commerce.Binders
{
    /// <summary>
    /// Builds an IProductType with its custom fields and variations from the posted rows; the web
    /// control and the validators are the add-ins of the posted names.
    /// </summary>
    public class ProductTypeBinder : EntityBinder
    {
        /// <summary>
        /// The two collections that CreateModel already reads from the form.
        /// </summary>
        protected override string[] SkipProperties
        {
            get
            {
                return new string[] { "CustomFields", "Variations" };
            }
        }

        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            var productType = ObjectContainer.CreateInstance<IProductType>();
            var form = controllerContext.HttpContext.Request.Form;
            productType.CustomFields = ReadAttributes<ICustomField>(form, "CustomFields");
            productType.Variations = ReadAttributes<IVariation>(form, "Variations");
            return productType;
        }

        /// <summary>
        /// The rows listed in "{name}.index"; for row "2" the fields are "{name}[2].Id", ".Name",
        /// ".Sequence", ".DataFormat", ".WebControl", ".Selections" (one a line), ".DefaultValues"
        /// and the rules listed in "{name}[2].ValidationRules.index", each with ".Id", ".Validator",
        /// ".ErrorMessage" and ".Parameters.{parameter name}".
        /// </summary>
        private static List<T> ReadAttributes<T>(System.Collections.Specialized.NameValueCollection form, string name)
            where T : IProductAttribute
        {
            var attributes = new List<T>();
            var indexes = form[name + ".index"];
            // A missing or blank index list gives an empty list, not null.
            if (string.IsNullOrWhiteSpace(indexes))
            {
                return attributes;
            }
            // Example: "0,3" reads the fields under "CustomFields[0]." and then
            // "CustomFields[3]."; the indexes are only text keys, so gaps are allowed and the list
            // keeps their order.
            foreach (var index in indexes.Split(','))
            {
                var prefix = name + "[" + index + "].";
                var attribute = ObjectContainer.CreateInstance<T>();
                int number;
                // A missing or non-numeric Id or Sequence becomes 0, and a non-numeric DataFormat
                // falls back to Text.
                attribute.Id = int.TryParse(form[prefix + "Id"], out number) ? number : 0;
                attribute.Name = form[prefix + "Name"];
                attribute.Sequence = int.TryParse(form[prefix + "Sequence"], out number) ? number : 0;
                attribute.DataFormat = int.TryParse(form[prefix + "DataFormat"], out number) ? (DataFormat)number : DataFormat.Text;
                // The name comparison is exact and case-sensitive; with no match, WebControl stays
                // null.
                attribute.WebControl = ObjectContainer.CreateInstances<IWebControl>().FirstOrDefault(i => i.Name == form[prefix + "WebControl"]);
                // Example: "Red\r\n  Blue \r\n\r\n" gives ["Red", "Blue"]. Splitting on both CR
                // and LF drops blank lines, and trimming plus the length check drops lines that
                // hold only spaces.
                attribute.Selections = (form[prefix + "Selections"] ?? "")
                    .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(i => i.Trim())
                    .Where(i => i.Length > 0)
                    .ToList();
                attribute.DefaultValues = form[prefix + "DefaultValues"];
                attribute.ValidationRules = new List<IValidationRule>();
                var ruleIndexes = form[prefix + "ValidationRules.index"];
                // Here, unlike the row indexes, empty entries are removed, and a missing rule
                // index list yields no rules.
                foreach (var ruleIndex in (ruleIndexes ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var rulePrefix = prefix + "ValidationRules[" + ruleIndex + "].";
                    var validator = ObjectContainer.CreateInstances<IValidator>().FirstOrDefault(i => i.Name == form[rulePrefix + "Validator"]);
                    // A row without a validator chosen is an empty row of the form.
                    if (validator == null)
                    {
                        continue;
                    }
                    var rule = ObjectContainer.CreateInstance<IValidationRule>();
                    rule.Id = int.TryParse(form[rulePrefix + "Id"], out number) ? number : 0;
                    rule.Validator = validator;
                    rule.ErrorMessage = form[rulePrefix + "ErrorMessage"];
                    // Only the parameter names this validator returns are read from the form;
                    // posted values under other names are ignored, and a parameter missing from
                    // the form gets a null Value.
                    rule.Parameters = validator.GetParameters();
                    foreach (var parameter in rule.Parameters)
                    {
                        parameter.Value = form[rulePrefix + "Parameters." + parameter.Name];
                    }
                    attribute.ValidationRules.Add(rule);
                }
                attributes.Add(attribute);
            }
            return attributes;
        }
    }
}
