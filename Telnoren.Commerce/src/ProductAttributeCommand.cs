using System.Collections.Generic;

namespace Telnoren.Commerce
{
    public static class ProductAttributeCommand
    {
        /// <summary>
        /// Runs each validation rule of the attribute on the value and returns the error messages
        /// of the rules it fails; an empty list means the value is valid. A rule whose validator
        /// add-in is not installed cannot run and is passed over.
        /// </summary>
        public static List<string> Validate(IProductAttribute attribute, string value)
        {
            var errors = new List<string>();
            foreach (var rule in attribute.ValidationRules)
            {
                if (rule.Validator != null && !rule.Validator.Validate(value, rule.Parameters))
                {
                    errors.Add(rule.ErrorMessage);
                }
            }
            return errors;
        }
    }
}
