// Stands in for the maker's Telnoren.Globalization text localization.
using System;
using System.Collections.Concurrent;
using System.Web;

namespace Telnoren.Globalization
{
    public static class LocalizeExtension
    {
        private const string DefaultCategory = "Localization";

        /// <summary>
        /// Resource classes found missing; they are not looked up again.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> missingCategories = new ConcurrentDictionary<string, bool>();

        public static string Localize(this string text)
        {
            return Localize(text, null);
        }

        /// <summary>
        /// Looks the text up in the web application's global resources (App_GlobalResources,
        /// class "Localization" unless a category is given) for the current UI culture, and gives
        /// the text itself when there is no translation.
        /// </summary>
        public static string Localize(this string text, string category)
        {
            var classKey = string.IsNullOrEmpty(category) ? DefaultCategory : category;
            if (string.IsNullOrEmpty(text) || HttpContext.Current == null || missingCategories.ContainsKey(classKey))
            {
                return text;
            }
            try
            {
                var translated = HttpContext.GetGlobalResourceObject(classKey, text) as string;
                return string.IsNullOrEmpty(translated) ? text : translated;
            }
            catch (Exception)
            {
                missingCategories[classKey] = true;
                return text;
            }
        }
    }
}
