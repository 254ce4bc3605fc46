/*
 * Serves the signed-in customer's account area: profile name, password change, address book,
 * support tickets with replies, order history and paying an order. Every action resolves the
 * current User from ContextContainer, and customer data is read through UserAction.GetCustomer, so
 * lookups run over that customer's own addresses, tickets and orders. Actions that render a page
 * first call BindViewData and BindProfileLinks so the layout and the account menu have their data.
 * Form posts redirect to the list page on success, or rebuild the same ViewBag entries and
 * re-render. Ticket and reply posts answer with JSON, either true or an object carrying
 * ErrorMessage.
 */
using Telnoren;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts;
using ShopSettings = Telnoren.Commerce.Contexts.ShopSettings;
using SupportTickets = Telnoren.Commerce.Contexts.SupportTickets;
using AddIn = Telnoren.Commerce.AddIn;
using Telnoren.Commerce.Services;
using Telnoren.Connect;
using Telnoren.Globalization;
using Telnoren.IoC;
using Telnoren.Web.Mvc;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Telnoren.Web.Mvc.Paging;

namespace Telnoren.Web.Controllers
{
    /// <summary>
    /// Every action requires an authenticated user in the Customer role.
    /// </summary>
    [HandleError, Authorize(Roles = "Customer")]
    public class AccountController : ControllerBase
    {
        [HttpGet]
        public ActionResult Index()
        {
            BindViewData();
            BindProfileLinks();

            // The User resolved for the current context is the model of the profile page.
            var user = Telnoren.IoC.ContextContainer.Current.Resolve<User>();

            return View(user);
        }

        [HttpPost]
        public ActionResult Index(string firstName, string lastName)
        {
            // The posted names are written to the profile and saved as given, before the page is
            // re-rendered with the updated user.
            var user = Telnoren.IoC.ContextContainer.Current.Resolve<User>();

            user.Profile.FirstName = firstName;
            user.Profile.LastName = lastName;
            UserServices.Save(user);

            BindViewData();
            BindProfileLinks();

            return View(user);
        }

        [HttpGet]
        public ActionResult Password()
        {
            BindViewData();
            BindProfileLinks();

            return View();
        }

        [HttpPost]
        public ActionResult Password(string oldPassword, string newPassword, string reNewPassword)
        {
            BindViewData();
            BindProfileLinks();

            // The mismatch test runs first, so ChangePassword is never called when the two new
            // passwords differ. Otherwise ChangePassword, keyed by the identity name, returns
            // false when the old password is wrong. For example, new "abc" and repeat "abd" give
            // the mismatch message and the stored password is left alone.
            ViewBag.Message = newPassword != reNewPassword ? "The new passwords do not match.".Localize()
                : UserServices.ChangePassword(HttpContext.User.Identity.Name, oldPassword, newPassword) ? "Your password has been changed.".Localize() : "The current password is incorrect.".Localize();

            return View();
        }

        private void BindProfileLinks()
        {
            // The anonymous object holds the account menu URLs, built from typed action
            // expressions. Orderlist(null) and SupportTicket(1) link to the first page of each
            // list.
            ViewBag.ProfileLinks = new
            {
                Info = Url.Action<AccountController>(m => m.Index()),
                Password = Url.Action<AccountController>(m => m.Password()),
                Address = Url.Action<AccountController>(m => m.Address()),
                Orderlist = Url.Action<AccountController>(m => m.Orderlist(null)),
                CusService = Url.Action<AccountController>(m => m.SupportTicket(1)),
            };
        }

        /// <summary>
        /// The country list is bound with nothing preselected, and FormAction points the form at
        /// the Address POST.
        /// </summary>
        public ActionResult Address()
        {
            BindViewData();
            BindProfileLinks();
            BindCountry();
            ViewBag.Addresses = UserAction.GetCustomer(ContextContainer.Current.Resolve<User>()).Addresses;
            ViewBag.FormAction = Url.Action("Address");
            return View();
        }

        [HttpPost]
        public ActionResult Address(IAddress address)
        {
            // A valid address is added to the customer and the browser is redirected to the list.
            // An invalid one re-renders with the same ViewBag data as the GET.
            if (ModelState.IsValid)
            {
                ICustomerAction.Post(UserAction.GetCustomer(ContextContainer.Current.Resolve<User>()), address);
                return RedirectToAction("Address");
            }
            BindViewData();
            BindProfileLinks();
            BindCountry();
            ViewBag.Addresses = UserAction.GetCustomer(ContextContainer.Current.Resolve<User>()).Addresses;
            ViewBag.FormAction = Url.Action("Address");
            return View();
        }

        public ActionResult AddressEdit(int? id)
        {
            IAddress address;

            // A null, zero or negative id redirects to the list. The search covers only the
            // current customer's addresses, so an id not among them also redirects.
            if (id != null && id > 0)
            {
                address = UserAction.GetCustomer(ContextContainer.Current.Resolve<User>()).Addresses.Where(a => a.Id == id).FirstOrDefault();

                if (address != null)
                {
                    ViewBag.Address = address;

                    BindViewData();
                    BindProfileLinks();
                    // The address's country is preselected, and FormAction carries the id so the
                    // POST targets the same address.
                    BindCountry(address.Country.CountryCode);
                    ViewBag.FormAction = Url.Action("AddressEdit", new { id = id.Value });
                    return View();
                }
            }

            return RedirectToAction("Address");
        }

        [HttpPost]
        public ActionResult AddressEdit(IAddress address)
        {
            if (ModelState.IsValid)
            {
                // Put updates the existing address of the customer.
                ICustomerAction.Put(UserAction.GetCustomer(ContextContainer.Current.Resolve<User>()), address);
                return RedirectToAction("Address");
            }

            BindViewData();
            BindProfileLinks();
            ViewBag.Address = address;
            // On failure the form is rebuilt from the posted address, so the user sees what they
            // entered.
            BindCountry(address.Country.CountryCode);
            ViewBag.FormAction = Url.Action("AddressEdit", new { id = address.Id });
            return View();
        }

        /// <summary>
        /// A null selectedCode leaves no country selected. A new ItemService is created on each
        /// call.
        /// </summary>
        private void BindCountry(string selectedCode = null)
        {
            ItemService itemService = new ItemService();
            ViewBag.CountryItems = itemService.GetCountriesWithCountyCode(selectedCode);
        }

        public ActionResult Delete(IAddress address)
        {
            // The model-bound address is removed from the customer, then the list is shown again.
            ICustomerAction.Delete(UserAction.GetCustomer(ContextContainer.Current.Resolve<User>()), address);
            return RedirectToAction("Address");
        }

        /// <summary>
        /// A null page means page 1, with Configuration.PageSize tickets per page. The customer id
        /// and email are passed to the view alongside the paged list.
        /// </summary>
        public ActionResult SupportTicket(int? page)
        {
            BindViewData();
            BindProfileLinks();

            var user = ContextContainer.Current.Resolve<User>();
            ViewBag.CustomerId = UserAction.GetCustomer(user).Id;

            ViewData["CustomerEmail"] = user.Email;
            var list = UserAction.GetCustomer(user).SupportTickets;
            return View(list.ToPagedList(page ?? 1, Configuration.PageSize));
        }

        [HttpPost]
        public ActionResult SupportTicket(ISupportTicket supportTicket)
        {
            // The checks run in order and the first failure returns its message. A body of 1000
            // characters passes; 1001 gives the length message, but only after subject and email
            // are present.
            if (string.IsNullOrEmpty(supportTicket.Subject))
            {
                return Json(new { ErrorMessage = "Please enter subject".Localize() });
            }

            if (string.IsNullOrEmpty(supportTicket.Email))
            {
                return Json(new { ErrorMessage = "Please enter email address".Localize() });
            }

            if (string.IsNullOrEmpty(supportTicket.Body))
            {
                return Json(new { ErrorMessage = "Please enter content".Localize() });
            }

            if (supportTicket.Body.Length > 1000)
            {
                return Json(new { ErrorMessage = "Content exceed length limit".Localize() });
            }

            if (ModelState.IsValid)
            {
                // CreateDate and Customer are set on the server, replacing any posted values,
                // before the ticket is stored.
                supportTicket.CreateDate = DateTime.Now;
                supportTicket.Customer = UserAction.GetCustomer(ContextContainer.Current.Resolve<User>());
                SupportTickets.VistorBehavior.Post(supportTicket.Customer, supportTicket);

                return Json(true);
            }

            return Json(new { ErrorMessage = ModelState.GetErrorMessages() });
        }

        public ActionResult SupportTicketDetail(int id)
        {
            var user = ContextContainer.Current.Resolve<User>();
            // Only the customer's own tickets are searched, so an unknown id returns to the ticket
            // list.
            var supportTicket = UserAction.GetCustomer(user).SupportTickets.Where(s => s.Id == id).FirstOrDefault();
            if (supportTicket == null)
            {
                return RedirectToAction("SupportTicket");
            }

            BindViewData();
            BindProfileLinks();
            ViewBag.CustomerEmail = user.Email;

            return View(supportTicket);
        }

        [HttpPost]
        public ActionResult SupportTicketDetail(int id, ISupportReply supportReply)
        {
            // The same checks and order as for a new ticket, with the same 1000-character body
            // limit.
            if (string.IsNullOrEmpty(supportReply.Subject))
            {
                return Json(new { ErrorMessage = "Please enter subject".Localize() });
            }

            if (string.IsNullOrEmpty(supportReply.Email))
            {
                return Json(new { ErrorMessage = "Please enter email address".Localize() });
            }

            if (string.IsNullOrEmpty(supportReply.Body))
            {
                return Json(new { ErrorMessage = "Please enter content".Localize() });
            }

            if (supportReply.Body.Length > 1000)
            {
                return Json(new { ErrorMessage = "Content exceed length limit".Localize() });
            }

            if (ModelState.IsValid)
            {
                var user = ContextContainer.Current.Resolve<User>();
                // The ticket is looked up again among the customer's tickets. The reply is marked
                // as not from an admin and gets the customer's user name and a server timestamp.
                // It is then appended and the whole ticket is saved with Put. When no ticket
                // matches, nothing is stored and the response is still true.
                var supportTicket = UserAction.GetCustomer(user).SupportTickets.Where(s => s.Id == id).FirstOrDefault();
                if (supportTicket != null)
                {
                    supportReply.IsAdminReply = false;
                    supportReply.UserName = UserAction.GetCustomer(user).UserName;
                    supportReply.CreateDate = DateTime.Now;

                    supportTicket.SupportReplies.Add(supportReply);
                    SupportTickets.VistorBehavior.Put(UserAction.GetCustomer(user), supportTicket);
                }

                return Json(true);
            }
            return Json(new { ErrorMessage = ModelState.GetErrorMessages() });
        }

        public ActionResult Order(int orderid)
        {
            BindViewData();
            BindProfileLinks();

            // The order for this user and id goes to the view through ViewBag.Order.
            ViewBag.Order = UserAction.Order(ContextContainer.Current.Resolve<User>(), orderid);

            return View();
        }

        public ActionResult Orderlist(int? page)
        {
            BindViewData();
            BindProfileLinks();

            // Orders are sorted newest first by OrderDate before paging, so page 1 holds the
            // latest orders.
            return View(UserAction.Orders(ContextContainer.Current.Resolve<User>()).OrderByDescending(i => i.OrderDate).ToPagedList(page ?? 1, Configuration.PageSize));

        }

        public ActionResult Thankyou()
        {
            BindViewData();
            BindProfileLinks();

            return View();
        }

        public ActionResult Error()
        {
            BindViewData();
            BindProfileLinks();
            // The message comes from the query string, where Pay's redirects place it.
            ViewBag.Message = Request.QueryString["Message"];

            return View();
        }

        [HttpPost]
        public ActionResult Pay(int orderId)
        {
            // The order is looked up for the current user; when none is found, the method goes
            // straight to the final View().
            var order = UserAction.Order(ContextContainer.Current.Resolve<User>(), orderId);
            if (order != null)
            {
                IShopSetting shopSetting = ShopSettings.VistorBehavior.GetShopSettings(Actor);

                // Passing a protocol and host makes RouteUrl return an absolute URL to the named
                // thank-you route, using http and the current request's host.
                string thankyouUrl = 
                    Url.RouteUrl("web_account_order_thankyou", null, "http", Request.Url.Host);

                // All registered payment add-ins are created, and the first whose Name equals the
                // order's PaymentName is used. When none match, the Error page shows a localized
                // message.
                var payment = ObjectContainer.CreateInstances<AddIn.IPaymentMethod>()
                                .Where(i => i.Name == order.PaymentName).FirstOrDefault();
                if (payment == null)
                {
                    return RedirectToAction("Error", new { Message = "The payment method of this order is not available.".Localize() });
                }
                payment.ThankYouPageUrl = thankyouUrl;

                try
                {
                    // The add-in receives the order and the shop's currency ISO code from the shop
                    // settings. Any other exception's message is sent to the Error page in the
                    // query string.
                    payment.TryToPay(order, shopSetting.CurrencyISOCode);
                }
                // A payment add-in that redirects ends the response with a ThreadAbortException; Mono
                // does not always raise it again after the catch below, so it is let through here.
                catch (System.Threading.ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    return RedirectToAction("Error", new { Message = ex.Message });
                }

            }

            // The view is reached when no order was found or TryToPay returned without throwing.
            return View();
        }

    }
}
