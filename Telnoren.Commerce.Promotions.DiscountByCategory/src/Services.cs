/*
 * Gives the rest of the assembly the Context that ContextContainer resolves on each access of
 * Current.
 */
using Telnoren.IoC;

namespace Telnoren.Commerce.Promotions.DiscountByCategory
{
    class Services
    {
        internal static Context Current
        {
            get
            {
                return ContextContainer.Current.Resolve<Context>();
            }
        }
    }
}
