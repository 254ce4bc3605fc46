/*
 * Holds one shop setting object and replaces it through Put.
 */
namespace Telnoren.Commerce
{
    public interface IShopSettingRepository
    {
        IShopSetting ShopSetting { get; }
        void Put(IShopSetting shopSetting);
    }
}
