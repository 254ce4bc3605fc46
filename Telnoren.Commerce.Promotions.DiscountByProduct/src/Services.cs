/*
 * Supplies the add-in's Context by resolving it from the IoC container on every read of Current.
 * Whether calls share one instance depends on how the container registers Context.
 */
#region Telnoren.Commerce.Promotions.DiscountByProduct.Services

#region using directives

using Telnoren.IoC;

#endregion

namespace Telnoren.Commerce.Promotions.DiscountByProduct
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

#endregion
