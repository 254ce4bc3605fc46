// Stands in for the maker's Telnoren.Web.Mvc ToSelectableList extensions: option lists for drop-downs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;

namespace Telnoren.Web.Mvc
{
    public static class SelectableListExtensions
    {
        /// <summary>
        /// One option per item. Value is the item's key property ("Id", else a name ending in "Code",
        /// else in "Id", else the first property), Text its name property ("Name", else a name ending
        /// in "Name", else the key). <paramref name="selected"/> may be an item, several items, a key,
        /// a name, or null; options whose value or text matches it are selected.
        /// </summary>
        public static IEnumerable<SelectListItem> ToSelectableList<T>(this IEnumerable<T> items, object selected = null)
        {
            var properties = new[] { typeof(T) }
                .Concat(typeof(T).IsInterface ? typeof(T).GetInterfaces() : new Type[0])
                .SelectMany(i => i.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                .Where(i => i.GetIndexParameters().Length == 0)
                .ToList();
            var key = properties.FirstOrDefault(i => i.Name == "Id")
                ?? properties.FirstOrDefault(i => i.Name.EndsWith("Code"))
                ?? properties.FirstOrDefault(i => i.Name.EndsWith("Id"))
                ?? properties.First();
            var name = properties.FirstOrDefault(i => i.Name == "Name")
                ?? properties.FirstOrDefault(i => i.Name.EndsWith("Name"))
                ?? key;

            var selectedValues = new HashSet<string>(
                (selected is string || !(selected is IEnumerable) ? new[] { selected } : ((IEnumerable)selected).Cast<object>())
                    .Where(i => i != null)
                    .Select(i => Format(i is T ? key.GetValue(i, null) : i)));

            return items.Select(i =>
            {
                var value = Format(key.GetValue(i, null));
                var text = Format(name.GetValue(i, null));
                return new SelectListItem
                {
                    Value = value,
                    Text = text,
                    Selected = selectedValues.Contains(value) || selectedValues.Contains(text)
                };
            }).ToList();
        }

        /// <summary>
        /// One option per member of the enum: Value is its number, Text its name; the given value is
        /// selected.
        /// </summary>
        public static IEnumerable<SelectListItem> ToSelectableList(this Enum selected)
        {
            var type = selected.GetType();
            return Enum.GetValues(type).Cast<Enum>().Select(i => new SelectListItem
            {
                Value = Format(Convert.ChangeType(i, Enum.GetUnderlyingType(type))),
                Text = Enum.GetName(type, i),
                Selected = i.Equals(selected)
            }).ToList();
        }

        private static string Format(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
