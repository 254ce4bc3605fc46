/*
 * Turns the countries, shipping methods and payment methods from Actor into tuples of value, label
 * and a flag that marks the entry matching the caller's argument.
 */
using Telnoren.Commerce.Contexts.Countries;
using Telnoren.Commerce.Contexts.Payments;
using Telnoren.Commerce.Contexts.Shippings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telnoren.Commerce.Services
{
    public class ItemService : ServiceBase
    {
        public IEnumerable<Tuple<string, string, bool>> GetCountries(string name = null)
        {
            // Strings are compared with ordinal, case-sensitive equality, so "france" does not
            // select "France".
            name = name ?? "";

            return Actor.QueryCountries()
                .Select(i => new Tuple<string, string, bool>(i.CountryCode, i.CountryName, i.CountryName == name));
        }

        public IEnumerable<Tuple<string, string, bool>> GetCountriesWithCountyCode(string code = null)
        {
            // Same as GetCountries, but the selection is matched on CountryCode instead of
            // CountryName.
            code = code ?? "";

            return Actor.QueryCountries()
                .Select(i => new Tuple<string, string, bool>(i.CountryCode, i.CountryName, i.CountryCode == code));
        }

        /// <summary>
        /// With the int.MinValue default, every flag is false unless a shipping has that Id.
        /// </summary>
        public IEnumerable<Tuple<int, string, bool>> GetShippings(int id = int.MinValue)
        {
            return Actor.QueryShippings()
                .Select(i => new Tuple<int, string, bool>(i.Id, i.Name, i.Id == id));
        }

        public IEnumerable<Tuple<string, string, bool>> GetPayments(string name = null)
        {
            name = name ?? "";

            // Disabled methods are dropped before mapping, so none of them can be flagged as
            // selected.
            return Actor.QueryPayments().Where(i => i.IsEnable)
                .Select(i => new Tuple<string, string, bool>(i.MethodName, i.HeadLine, i.MethodName == name));
        }
    }
}
