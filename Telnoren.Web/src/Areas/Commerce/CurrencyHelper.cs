/*
 * Turns the currencies from CurrencyInfo.GetCurrencies into drop-down items sorted by ISO symbol,
 * using the symbol as both text and value. The item whose symbol equals selectedCurrencyCode is
 * marked selected, and items are yielded lazily.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Telnoren.Globalization;

namespace Telnoren.Web.Areas.Commerce
{
    public class CurrencyHelper
    {
        public static IEnumerable<SelectListItem> BuildCurrencies(string selectedCurrencyCode)
        {
            foreach (var currency in CurrencyInfo.GetCurrencies().OrderBy(c => c.ISOSymbol))
            {
                yield return new SelectListItem()
                {
                    Text = currency.ISOSymbol,
                    Value = currency.ISOSymbol,
                    Selected = currency.ISOSymbol == selectedCurrencyCode
                };
            }
        }
    }
}
