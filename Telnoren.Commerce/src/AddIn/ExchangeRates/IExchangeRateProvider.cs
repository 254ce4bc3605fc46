/*
 * Contract for a named source that maps strings to decimal rates relative to a given base
 * currency.
 */
using System.Collections.Generic;

namespace Telnoren.Commerce.AddIn.ExchangeRates
{
    public interface IExchangeRateProvider
    {
        string Name { get; }
        string[] SupportCurrencies { get; }
        IDictionary<string, decimal> Rates(string baseCurrency);
    }
}
