using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts.ShopSettings;

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    //http://{domain}/commerce/settings/index
    public class SettingController : ManagementController
    {
        public ActionResult Index()
        {
            ViewData["Currencies"] = CurrencyHelper.BuildCurrencies(Actor.GetShopSettings().CurrencyISOCode);
            return View(Actor.GetShopSettings());
        }

        /// <summary>
        /// The settings with the four image sizes and the custom ones
        /// (ImageSettings.CustomSizes[i]); answers true or the errors.
        /// </summary>
        [HttpPost]
        public ActionResult Index(IShopSetting setting)
        {
            return Save<IShopSettingRepository>(repository => repository.Put(setting), () => Json(true));
        }
    }
}
