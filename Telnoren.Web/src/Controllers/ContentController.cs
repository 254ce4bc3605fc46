/*
 * Serves the site's plain pages: about, contact, privacy, terms and help. Each action fills the
 * shared view data through BindViewData and then returns the view named after the action.
 */
using System.Web;
using System.Web.Mvc;
using Telnoren.Web.Controllers;

namespace Telnoren.Web.Controllers
{
    public class ContentController : ControllerBase
    {
        public ActionResult About()
        {
            BindViewData();
            return View();
        }

        public ActionResult Contact()
        {
            BindViewData();
            return View();
        }

        public ActionResult Privacy()
        {
            BindViewData();
            return View();
        }

        public ActionResult Terms()
        {
            BindViewData();
            return View();
        }


        public ActionResult Help()
        {
            BindViewData();
            return View();
        }
    }
}
