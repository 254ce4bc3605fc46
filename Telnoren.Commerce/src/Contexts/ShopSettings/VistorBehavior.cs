namespace Telnoren.Commerce.Contexts.ShopSettings
{
    public static class VistorBehavior
    {
        /// <summary>
        /// The shop's one settings object, as the repository keeps it.
        /// </summary>
        public static IShopSetting GetShopSettings(this IVistor actor)
        {
            return Telnoren.IoC.ContextContainer.Current.Resolve<IShopSettingRepository>().ShopSetting;
        }
    }
}
