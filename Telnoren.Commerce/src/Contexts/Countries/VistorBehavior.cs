/*
 * Gives a visitor the country repository's Countries query from the current context container,
 * unrun.
 */
using System.Linq;

namespace Telnoren.Commerce.Contexts.Countries
{
    public static class VistorBehavior
    {
        public static IQueryable<ICountry> QueryCountries(this IVistor actor)
        {
            return Telnoren.IoC.ContextContainer.Current.Resolve<ICountryRepository>().Countries;
        }
    }
}
