/*
 * Turns an enum into dropdown items. Each name becomes Text and its integer value becomes Value,
 * and the item equal to selected is marked Selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
namespace Telnoren.Commerce.Promotions.DiscountByProduct
{
    class EnumHelper
    {
        /// <summary>
        /// convert Enum object to IEnumerable of SelectListItem
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="selected">selected value</param>
        /// <returns>IEnumerable of SelectListItem</returns>
        public static IEnumerable<SelectListItem> ConvertEnumToSelectListItem<T>(int? selected)
        {
            List<SelectListItem> items = new List<SelectListItem>();
            var enumDict = ConvertEnumToDictionary<T>();
            if (enumDict != null)
            {
                foreach (KeyValuePair<string, int> pair in enumDict)
                {
                    // A null selected is compared as -1, so nothing is selected unless the enum
                    // defines -1.
                    items.Add(new SelectListItem { Text = pair.Key, Value = pair.Value.ToString(), Selected = pair.Value == (selected ?? -1) });
                }
                return items;
            }
            else
            {
                return null;
            }
        }

        private static IDictionary<string, int> ConvertEnumToDictionary<T>()
        {
            // A type whose base type is not System.Enum is rejected with InvalidCastException.
            if (typeof(T).BaseType != typeof(System.Enum))
            {
                throw new InvalidCastException();
            }
            // Cast<int> works only for int-based enums. Two names sharing one value map to the
            // same GetName key, so ToDictionary throws. For ReduceType the result is ByFee→1 and
            // ByPercent→2.
            return Enum.GetValues(typeof(T)).Cast<int>().ToDictionary(currentItem => Enum.GetName(typeof(T), currentItem));
        }
    }
}
