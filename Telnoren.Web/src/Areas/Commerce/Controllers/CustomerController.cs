/*
 * Handles customer management in a management area: a paged customer list, create and edit forms,
 * paged order rows, password changes and per-customer addresses. Reads go through
 * Customers.VistorBehavior.QueryCustomers(Actor) and writes through Customers.EditorBehavior with
 * the same Actor. The Edit page gets, in ViewData, the URLs of the address, password and order
 * actions along with client validation metadata. The posts it makes to those actions answer with
 * JSON, either an id or true, or a Fail carrying localized or model-state messages. Orders are
 * paged two at a time, both on the Edit page and in the Orders action.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts;
using Customers = Telnoren.Commerce.Contexts.Customers;
using Telnoren.Commerce.Contexts.Countries;
using Telnoren.Commerce.Contexts.Customers;
using Telnoren.Connect;
using Telnoren.Globalization;
using Telnoren.IoC;
using Telnoren.Web.Mvc;
using Telnoren.Web.Mvc.Paging;
using System.Data;
using System;



namespace Telnoren.Web.Areas.Commerce.Controllers
{
    public class CustomerController : ManagementController
    {
        public ActionResult Index(int? page)
        {
            // A missing page means 1, and values below 1 are raised to 1, so page=0 or page=-3
            // both show the first page.
            int pageIndex = page ?? 1;
            if (pageIndex < 1)
                pageIndex = 1;

            // Newest customers come first by descending Id; after AsEnumerable the paging runs as
            // LINQ to Objects over the ordered query.
            var customers = Customers.VistorBehavior.QueryCustomers(Actor)
                                     .OrderByDescending(i => i.Id)
                                     .AsEnumerable()
                                     .ToPagedList<ICustomer>(pageIndex, Configuration.PageSize);

            return View(customers);
        }

        public ActionResult Create(string redirect)
        {
            
            // No country is preselected here, unlike Edit, which passes the customer's country.
            ViewData["Countries"] = Telnoren.Commerce.Contexts.Countries.VistorBehavior.QueryCountries(Actor).ToSelectableList();
            // The lambda's null arguments only select the POST Create overload to build the URL
            // that the validator metadata targets.
            SetCustomerValidator(Url.Action<CustomerController>(i => i.Create(null, null)));
            ViewData["DefaultPassword"] = Configuration.DefaultPassword;
            // The form is bound to a blank customer made by the container.
            return View(ObjectContainer.CreateInstance<ICustomer>());
        }

        [HttpPost]
        public ActionResult Create(ICustomer customer, string password)
        {
            // An invalid model skips the save and returns the model-state messages as a Fail.
            if (ModelState.IsValid)
            {
                try
                {
                    // Only two exceptions become user messages: ArgumentNullException reports a
                    // missing user name and DuplicateNameException a taken one; any other
                    // exception propagates.
                    Customers.EditorBehavior.Post(Actor, customer, password);
                    
                }
                catch (ArgumentNullException)
                {
                    return Json(new Fail(Telnoren.Globalization.LocalizeExtension.Localize("The user name is required.")));
                }
                catch (DuplicateNameException)
                {
                    return Json(new Fail(Telnoren.Globalization.LocalizeExtension.Localize("The user name has been registered.")));
                }
                // The id is read from the same object after Post returns, so it reflects whatever
                // Post assigned.
                return Json(new { id = customer.Id });
            }

            return Json(new Fail(ModelState.GetErrorMessages()));
        }

        public ActionResult Edit(int id)
        {
            // Validation metadata targets the POST Edit overload, sharing the field list with
            // Create through SetCustomerValidator.
            SetCustomerValidator(Url.Action<CustomerController>(i => i.Edit(null)));
            SetValidators();
            // The view gets the ReturnUrl only when LocalReturnUrl accepts it, otherwise null.
            ViewData["ReturnUrl"] = LocalReturnUrl(Request["ReturnUrl"]);
            // The lookup is scoped by Actor, so an id the actor cannot see gives 404 just like a
            // missing one.
            var customer = Customers.VistorBehavior.QueryCustomers(Actor).Where(i => i.Id == id).FirstOrDefault();
            if (customer == null)
            {
                return this.HttpNotFound();
            }
            ViewData["Countries"] = Telnoren.Commerce.Contexts.Countries.VistorBehavior.QueryCountries(Actor).ToSelectableList(customer.Country);
            // These URLs are built with UrlParameter<int>.Empty in place of the customer id rather
            // than the real id.
            ViewData["address_add_action"] = Url.Action<CustomerController>(i => i.AddAddress(UrlParameter<int>.Empty, null));
            ViewData["address_update_action"] = Url.Action<CustomerController>(i => i.UpdateAddress(UrlParameter<int>.Empty, null));
            ViewData["address_delete_action"] = Url.Action<CustomerController>(i => i.RemoveAddress(UrlParameter<int>.Empty, null));
            ViewData["change_password_action"] = Url.Action<CustomerController>(i => i.ChangePassword(id, null, null));
            ViewData["order_add_action"] = Url.Action<OrderController>(i => i.Create(id.ToString()));
            // Each address is flattened to plain fields, with country code and name lifted from
            // its Country, and serialized as a JSON array for the page.
            ViewData["addresslist"] = customer.Addresses.Select(i => new
            {
                i.Id,
                i.Address1,
                i.Address2,
                i.City,
                CountryCode = i.Country.CountryCode,
                CountryName = i.Country.CountryName,
                FirstName = i.FirstName,
                LastName = i.LastName,
                i.Phone,
                i.Postcode,
                i.State
            }).ToArray().SerializeToJson();
            // The first page of orders is embedded directly; later pages come from the Orders
            // action.
            ViewData["Orders"] = GetOrders(customer, 1).SerializeToJson();
            // The divisor 2 must match the page size in GetOrders; for example, 5 orders give
            // ceil(2.5) = 3 pages and 0 orders give 0.
            ViewData["PageCount"] = (int)Math.Ceiling(customer.Orders.Count() / 2.0);
            ViewData["EditMode"] = true;

            return View(customer);
        }

        /// <summary>
        /// Empty or null input is returned as is; otherwise the URL is kept only if it stays on
        /// this site.
        /// </summary>
        private string LocalReturnUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return url;
            // These prefixes are rejected before parsing because browsers can read them as a link
            // to another host.
            if (url.StartsWith("//") || url.StartsWith("/\\") || url.StartsWith("\\"))
                return null;
            Uri target;
            // A relative URL such as /commerce/customer is accepted unchanged.
            if (Uri.TryCreate(url, UriKind.Relative, out target))
                return url;
            // An absolute URL passes only with an http or https scheme and a host equal to the
            // request's host, compared case-insensitively.
            if (Uri.TryCreate(url, UriKind.Absolute, out target)
                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase))
                return url;
            return null;
        }

        private void SetValidators()
        {
            // Client validation for the address form identified as "address-form", built with an
            // empty action.
            ViewData["address_validator"] = ModelClientMetadataBuilder.BuildFor<IAddress>("", "address-form")
                                                                       .ValidateFor(i => i.Address1)
                                                                       .ValidateFor(i => i.Address2)
                                                                       .ValidateFor(i => i.City)
                                                                       .ValidateFor(i => i.FirstName)
                                                                       .ValidateFor(i => i.LastName)
                                                                       .ValidateFor(i => i.Phone)
                                                                       .ValidateFor(i => i.Postcode)
                                                                       .ToMetadata();
        }

        private void SetCustomerValidator(string action)
        {
            // The caller supplies the action, so Create and Edit validate the same eight customer
            // fields against different URLs.
            ViewData["customer_validator"] = ModelClientMetadataBuilder.BuildFor<ICustomer>(action)
                                                                       .ValidateFor(i => i.City)
                                                                       .ValidateFor(i => i.Country)
                                                                       .ValidateFor(i => i.FirstName)
                                                                       .ValidateFor(i => i.LastName)
                                                                       .ValidateFor(i => i.MailAddress)
                                                                       .ValidateFor(i => i.Mobile)
                                                                       .ValidateFor(i => i.Telphone)
                                                                       .ValidateFor(i => i.UserName)
                                                                       .ToMetadata();
        }

        [HttpPost]
        public ActionResult Edit(ICustomer customer)
        {
            if (ModelState.IsValid)
            {
                try
                {
                    // Put adds a KeyNotFoundException case over Create's handling; success answers
                    // plain true rather than an id.
                    Customers.EditorBehavior.Put(Actor, customer);
                }
                catch (ArgumentNullException)
                {
                    return Json(new Fail(Telnoren.Globalization.LocalizeExtension.Localize("The user name is required.")));
                }
                catch (DuplicateNameException)
                {
                    return Json(new Fail(Telnoren.Globalization.LocalizeExtension.Localize("The user name has been registered.")));
                }
                catch (KeyNotFoundException)
                {
                    return Json(new Fail(Telnoren.Globalization.LocalizeExtension.Localize("The user name does not exist.")));
                }
                return Json(true);
            }

            return Json(new Fail(ModelState.GetErrorMessages()));
        }

        /// <summary>
        /// The JSON is allowed over GET; First throws if the id is not visible to Actor.
        /// </summary>
        public ActionResult Orders(ICustomer customer, int pageIndex)
        {
            // The bound customer carries only its id; its orders come with the stored one.
            customer = Customers.VistorBehavior.QueryCustomers(Actor).First(i => i.Id == customer.Id);
            return Json(GetOrders(customer, pageIndex), JsonRequestBehavior.AllowGet);
        }

        private CustomerOrderViewModel[] GetOrders(ICustomer customer, int pageIndex)
        {
            // The current URL is read once and passed as returnUrl in every detail link.
            var currentUrl = Request.Url.ToString();

            // The rows are made after the query has run: the order items are not mapped for SQL.
            return customer.Orders.Skip((pageIndex - 1) * 2).Take(2).AsEnumerable().Select(i => new CustomerOrderViewModel()
            {
                Id = i.Id,
                Quantity = i.OrderItems.Count,
                Total = i.Total,
                OrderDate = i.OrderDate.ToString(),
                OrderStatus = Enum.GetName(typeof(OrderStatus), i.OrderStatus),
                DetailUrl = Url.Action("Detail", "Order", new { id = i.Id, returnUrl = currentUrl })
            }).ToArray();
        }

        [HttpPost]
        public ActionResult ChangePassword(int id, string newPassword, string reNewPassword)
        {
            // Both checks run before any lookup, so an empty or mismatched password never reaches
            // UserServices.
            if (string.IsNullOrEmpty(newPassword))
            {
                return Json(new Fail(Telnoren.Globalization.LocalizeExtension.Localize("Please enter a new password.")));
            }
            if (newPassword != reNewPassword)
            {
                return Json(new Fail(Telnoren.Globalization.LocalizeExtension.Localize("The two passwords do not match.")));
            }      

            // An unknown id leaves userName null, and that null is passed on to ChangePassword.
            var userName = Customers.VistorBehavior.QueryCustomers(Actor).Where(i => i.Id == id).Select(i => i.UserName).FirstOrDefault(); 
            

            // A false result is reported as the customer having no login account.
            if (UserServices.ChangePassword(userName, newPassword))
            {
                return Json(true);
            }
            else
            {
                return Json(new Fail(Telnoren.Globalization.LocalizeExtension.Localize("The customer has no login account.")));
            }

        }

        public ActionResult Addresses(ICustomer customer)
        {
            // The bound customer carries only its id, so the stored one is loaded to get its
            // addresses.
            customer = Customers.VistorBehavior.QueryCustomers(Actor).First(i => i.Id == customer.Id);
            return View(customer.Addresses);
        }

        [HttpPost]
        public ActionResult AddAddress(int customerId, IAddress address)
        {
            if (ModelState.IsValid)
            {
                // A fresh customer with only Id set serves as the key telling EditorBehavior which
                // customer owns the address.
                ICustomer customer = ObjectContainer.CreateInstance<ICustomer>();
                customer.Id = customerId;
                Customers.EditorBehavior.Post(Actor, customer, address);

                // The address id is read after Post, so it reflects whatever Post assigned.
                return Json(new { id = address.Id });
            }

            return Json(new Fail(ModelState.GetErrorMessages()));
        }

        [HttpPost]
        public ActionResult UpdateAddress(int customerId, IAddress address)
        {
            if (ModelState.IsValid)
            {
                ICustomer customer = ObjectContainer.CreateInstance<ICustomer>();
                customer.Id = customerId;
                // Same pattern as AddAddress, but Put changes an existing address.
                Customers.EditorBehavior.Put(Actor, customer, address);

                return Json(new { id = address.Id });
            }

            return Json(new Fail(ModelState.GetErrorMessages()));
        }

        [HttpPost]
        public ActionResult RemoveAddress(int customerId, IAddress address)
        {
            // Unlike add and update, no model-state check runs, and the reply is true whenever
            // Delete does not throw.
            ICustomer customer = ObjectContainer.CreateInstance<ICustomer>();
            customer.Id = customerId;
            Customers.EditorBehavior.Delete(Actor, customer, address);

            return Json(true);
        }
    }
}
