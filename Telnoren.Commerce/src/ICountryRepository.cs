using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for countries, keyed by CountryCode.
    /// </summary>
    public interface ICountryRepository
    {
        IQueryable<ICountry> Countries { get; }
        void Post(ICountry country);
        void Put(ICountry country);
        void Delete(ICountry country);
    }
}
