/*
 * Turns an enum type into drop-down items, using each member's name as the text and its integer
 * value as the value, and marks the item equal to the given selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Telnoren.Commerce.Promotions.DiscountByCategory.Models
{
    class EnumHelper
    {
        /// <summary>
        /// Return select list item
        /// </summary>
        /// <param name="selected">Default System value = -1 if no selected</param>
        public static IEnumerable<SelectListItem> ConvertEnumToSelectListItem<T>(int? selected)
        {
            var list = new List<SelectListItem>();
            var valueItems = ConvertEnumToDictionary<T>();
            if (valueItems != null)
            {
                foreach (var valuePair in valueItems)
                {
                    // A null selection becomes -1, which no ReduceType member equals, so nothing
                    // is selected; with 2, the ByPercent item with value "2" is selected.
                    list.Add(new SelectListItem { Text = valuePair.Key, Value = valuePair.Value.ToString(), Selected = valuePair.Value == (selected ?? -1) });
                }
                return list;
            }
            return null;

        }

        private static IDictionary<string, int> ConvertEnumToDictionary<T>()
        {
            // Only enum types pass; anything else throws InvalidCastException. The values are
            // unboxed to int, so the enum must have int as its underlying type.
            if (typeof(T).BaseType != typeof(System.Enum))
            {
                throw new InvalidCastException();
            }

            return System.Enum.GetValues(typeof(T)).Cast<int>().ToDictionary(currentItem => System.Enum.GetName(typeof(T), currentItem));
        }
    }
}
