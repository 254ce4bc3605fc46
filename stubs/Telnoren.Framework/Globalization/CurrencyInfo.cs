// Stands in for the maker's Telnoren.Globalization currency list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telnoren.Globalization
{
    public class CurrencyInfo
    {
        /// <summary>
        /// ISO 4217 code, e.g. "USD".
        /// </summary>
        public string ISOSymbol { get; private set; }

        /// <summary>
        /// One entry per currency used by the regions the runtime knows.
        /// </summary>
        public static IEnumerable<CurrencyInfo> GetCurrencies()
        {
            var codes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    var code = new RegionInfo(culture.Name).ISOCurrencySymbol;
                    if (!string.IsNullOrEmpty(code))
                    {
                        codes.Add(code);
                    }
                }
                catch (ArgumentException)
                {
                }
            }
            return codes.Select(i => new CurrencyInfo { ISOSymbol = i }).ToList();
        }
    }
}
