using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts.ShopSettings;
using Telnoren.Domain;
using Telnoren.IoC;
using Telnoren.Web.Mvc;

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
            if (!ModelState.IsValid)
            {
                return Json(new { errors = ModelState.GetErrorMessages() });
            }
            using (var context = ObjectContainer.CreateInstance<TransactionContext>())
            {
                ContextContainer.Current.Resolve<IShopSettingRepository>().Put(setting);
                context.Commit();
            }
            return Json(true);
        }
    }
}
