// Stands in for the maker's Telnoren.Web.Mvc.ModelClientMetadataBuilder: client-side validation rules
// of chosen members, as JSON for a page script.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace Telnoren.Web.Mvc
{
    public static class ModelClientMetadataBuilder
    {
        /// <summary>
        /// Starts the rules of a form that posts to <paramref name="action"/>.
        /// </summary>
        public static ModelClientMetadataBuilder<T> BuildFor<T>(string action, string formId = null)
        {
            return new ModelClientMetadataBuilder<T>(action, formId);
        }
    }

    public class ModelClientMetadataBuilder<T>
    {
        private readonly string action;
        private readonly string formId;
        private readonly List<object> fields = new List<object>();
        private readonly HashSet<string> fieldNames = new HashSet<string>();

        public ModelClientMetadataBuilder(string action, string formId)
        {
            this.action = action;
            this.formId = formId;
        }

        /// <summary>
        /// Adds the member's rules, as MVC's validator providers read them from its DataAnnotations
        /// attributes (and its type, e.g. "number"). A member given twice is kept once.
        /// </summary>
        public ModelClientMetadataBuilder<T> ValidateFor<TProperty>(Expression<Func<T, TProperty>> expression)
        {
            var fieldName = ExpressionHelper.GetExpressionText(expression);
            var member = expression.Body as MemberExpression;
            if (member == null)
                throw new ArgumentException("The expression must name a property.", "expression");
            if (!fieldNames.Add(fieldName))
                return this;

            var metadata = ModelMetadataProviders.Current.GetMetadataForProperty(null, member.Member.DeclaringType, member.Member.Name);
            var rules = metadata.GetValidators(new ControllerContext())
                .SelectMany(i => i.GetClientValidationRules())
                .Select(i => new
                {
                    i.ErrorMessage,
                    i.ValidationType,
                    ValidationParameters = i.ValidationParameters
                })
                .ToArray();
            fields.Add(new { FieldName = fieldName, ValidationRules = rules });
            return this;
        }

        /// <summary>
        /// {"Action":…,"FormId":…,"Fields":[{"FieldName":…,"ValidationRules":[{"ErrorMessage","ValidationType","ValidationParameters"}]}]}
        /// </summary>
        public string ToMetadata()
        {
            return new JavaScriptSerializer().Serialize(new
            {
                Action = action,
                FormId = formId,
                Fields = fields
            });
        }
    }
}
