// Stands in for the maker's Telnoren.Web.Mvc ModelStateDictionary.GetErrorMessages().
using System.Linq;
using System.Web.Mvc;

namespace Telnoren.Web.Mvc
{
    public static class ModelStateExtensions
    {
        /// <summary>
        /// Every error of every field: its message, or the text of its exception when it has none.
        /// </summary>
        public static string[] GetErrorMessages(this ModelStateDictionary modelState)
        {
            return modelState.Values
                .SelectMany(i => i.Errors)
                .Select(i => string.IsNullOrEmpty(i.ErrorMessage) && i.Exception != null ? i.Exception.Message : i.ErrorMessage)
                .ToArray();
        }
    }
}
