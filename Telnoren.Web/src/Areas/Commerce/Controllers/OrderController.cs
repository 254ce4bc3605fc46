/*
 * Serves the commerce area's order management screens: it lists, filters and shows orders, drives
 * a new-order editor, and posts status and remark changes. Every read starts from a VistorBehavior
 * query scoped to Actor, then narrows, sorts and pages it. The GET Create puts the URLs of
 * SearchCustomers, SearchProducts, Calculate and the POST Create into ViewData, so the editor page
 * can call those endpoints and read their JSON replies. Changes go through Orders.EditorBehavior
 * or OrderCommand. Handled failures come back as a JSON object with an Errors member, not as an
 * HTTP error status.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Telnoren.Globalization;
using Telnoren.Commerce;
using Telnoren.Commerce.Contexts;
using Countries = Telnoren.Commerce.Contexts.Countries;
using Orders = Telnoren.Commerce.Contexts.Orders;
using Payments = Telnoren.Commerce.Contexts.Payments;
using Products = Telnoren.Commerce.Contexts.Products;
using Shippings = Telnoren.Commerce.Contexts.Shippings;
using Telnoren.Web.Mvc;
using Telnoren.Web.Mvc.Paging;
using Telnoren.IoC;

#endregion

namespace Telnoren.Web.Areas.Commerce.Controllers
{
    public class OrderController : ManagementController
    {
        #region ActionResult Index(int? page)

        /// <summary>
        /// Shows visible orders newest first. A missing page becomes page 1, and each page holds
        /// Configuration.PageSize rows.
        /// </summary>
        public ActionResult Index(int? page)
        {
            var orders = Orders.VistorBehavior
                .QueryOrders(Actor)
                .OrderByDescending(i => i.OrderDate)
                .ToPagedList(page ?? 1, Configuration.PageSize);

            return View(orders);
        }

        #endregion

        #region ActionResult Search(int? page, int? orderId, DateTime? startDate, DateTime? endDate, string emailAddress, int? orderStatusId)

        /// <summary>
        /// Each supplied filter narrows the same query, so the filters combine as AND. With every
        /// parameter empty, the result is the same set as Index but without its newest-first sort.
        /// The result renders through the Index view.
        /// </summary>
        public ActionResult Search(int? page, int? orderId, DateTime? startDate, DateTime? endDate, string emailAddress, int? orderStatusId)
        {
            var query = Orders.VistorBehavior.QueryOrders(Actor);
            // A blank or whitespace-only address counts as no filter; any other value must match
            // the stored address exactly.
            if (!string.IsNullOrWhiteSpace(emailAddress))
            {
                query = query.Where(i => i.Customer.MailAddress == emailAddress);
            }
            if (orderId.HasValue)
            {
                query = query.Where(i => i.Id == orderId.Value);
            }
            if (orderStatusId.HasValue)
            {
                // The number is cast straight to OrderStatus without checking that it names a
                // defined member.
                query = query.Where(i => i.OrderStatus == (OrderStatus)orderStatusId.Value);
            }
            if (startDate.HasValue)
            {
                // The start bound is inclusive and keeps any time part that was passed in.
                query = query.Where(i => i.OrderDate >= startDate.Value);
            }
            if (endDate.HasValue)
            {
                // The end date counts as a whole day.
                var end = endDate.Value.Date.AddDays(1);
                // The test is strictly less than the next midnight. An endDate of 15:00 on some
                // day becomes midnight at the start of the following day, so every order placed on
                // that day, even after 15:00, still matches.
                query = query.Where(i => i.OrderDate < end);
            }

            // No sort is applied before paging here, so the row order is whatever the query
            // yields.
            var orders = query.ToPagedList(page ?? 1, Configuration.PageSize);

            return View("Index", orders);
        }

        #endregion

        #region ActionResult Detail(int id)

        public ActionResult Detail(int id)
        {
            // The lookup goes through the Actor-scoped query, so an order outside that scope gets
            // the same 404 as an id that does not exist.
            var order = Orders.VistorBehavior
                .QueryOrders(Actor)
                .Where(i => i.Id == id)
                .FirstOrDefault();
            if (order == null)
            {
                return this.HttpNotFound();
            }

            // The ReturnUrl request value is passed on unchanged to the view.
            ViewData["ReturnUrl"] = Request["ReturnUrl"];
            ViewData["OrderStatus"] = BuildOrderStatus(order.OrderStatus);
            // Each list is built with ToSelectableList so that the order's current shipping method
            // or country is pre-selected.
            ViewData["Shippings"] = Shippings.VistorBehavior
                .QueryShippings(Actor)
                .OrderBy(i => i.Name)
                .ToSelectableList(order.ShippingId);
            ViewData["Countries"] = Countries.VistorBehavior
                .QueryCountries(Actor)
                .ToSelectableList(order.Country);
            ViewData["InvoiceCountries"] = Countries.VistorBehavior
                .QueryCountries(Actor)
                .ToSelectableList(order.InvoiceCountry);

            // The full URL of this page is passed as returnUrl in the customer edit link, so that
            // page can send the user back here.
            var currentUrl = Request.Url.ToString();
            if (order.Customer != null)
            {
                ViewData["customer_view_action"] = Url.Action("Edit", "Customer", new { id = order.Customer.Id, returnUrl = currentUrl });
            }
            else
            {
                // When there is no customer, the key is still set, to an empty string, so the view
                // always finds it.
                ViewData["customer_view_action"] = string.Empty;
            }

            return View(order);
        }

        /// <summary>
        /// Yields one item per OrderStatus member: the text is the member name, the value is its
        /// integer, and the member equal to status is marked selected. Names and values are paired
        /// by index, which works because Enum.GetNames and Enum.GetValues both order members by
        /// value. The method is an iterator, so the items are built only when the view enumerates
        /// them.
        /// </summary>
        private IEnumerable<SelectListItem> BuildOrderStatus(OrderStatus status)
        {
            var names = Enum.GetNames(typeof(Telnoren.Commerce.OrderStatus));
            var values = Enum.GetValues(typeof(Telnoren.Commerce.OrderStatus));

            for (int i = 0; i < values.Length; i++)
            {
                var value = values.GetValue(i);
                var name = names[i];
                yield return new SelectListItem
                {
                    Text = name,
                    Value = ((int)value).ToString(),
                    Selected = status == (OrderStatus)value
                };
            }
        }

        #endregion

        #region ActionResult Create(string customers)

        /// <summary>
        /// The customers argument pre-fills the customer search box, and null becomes an empty
        /// string. The lambdas passed to Url.Action pick the target action for each URL.
        /// </summary>
        public ActionResult Create(string customers)
        {
            ViewData["calculate_action"] = Url.Action<OrderController>(i => i.Calculate(default(IOrder)));
            ViewData["search_customers_action"] = Url.Action<OrderController>(i => i.SearchCustomers(default(string)));
            ViewData["search_products_action"] = Url.Action<OrderController>(i => i.SearchProducts(default(string)));
            ViewData["search_customers_keyword"] = customers == null ? "" : customers;
            ViewData["customer_add_action"] = Url.Action<CustomerController>(i => i.Create(default(string)));
            // A new order starts with PaymentPending selected in the status list.
            ViewData["OrderStatus"] = BuildOrderStatus(OrderStatus.PaymentPending);
            // Builds client-side validation metadata for the inline new-customer form. It is tied
            // to CustomerController.Create and covers the chained fields.
            ViewData["customer_validator"] = ModelClientMetadataBuilder
                .BuildFor<ICustomer>(Url.Action<CustomerController>(i => i.Create(default(string))))
                .ValidateFor(i => i.City)
                .ValidateFor(i => i.Country)
                .ValidateFor(i => i.FirstName)
                .ValidateFor(i => i.LastName)
                .ValidateFor(i => i.MailAddress)
                .ValidateFor(i => i.Mobile)
                .ValidateFor(i => i.Telphone)
                .ValidateFor(i => i.UserName)
                .ToMetadata();

            // Builds the matching validation metadata for the order form, tied to the POST Create
            // in this controller.
            ViewData["order_validator"] = ModelClientMetadataBuilder
                .BuildFor<IOrder>(Url.Action<OrderController>(i => i.Create(default(IOrder))))
                .ValidateFor(i => i.Address1)
                .ValidateFor(i => i.Address2)
                .ValidateFor(i => i.City)
                .ValidateFor(i => i.Coupon)
                .ValidateFor(i => i.FirstName)
                .ValidateFor(i => i.InvoiceAddress1)
                .ValidateFor(i => i.InvoiceAddress2)
                .ValidateFor(i => i.InvoiceCity)
                .ValidateFor(i => i.InvoiceFirstName)
                .ValidateFor(i => i.InvoiceLastName)
                .ValidateFor(i => i.InvoicePhone)
                .ValidateFor(i => i.InvoicePostcode)
                .ValidateFor(i => i.InvoiceState)
                .ValidateFor(i => i.LastName)
                .ValidateFor(i => i.Phone)
                .ValidateFor(i => i.PaymentName)
                .ValidateFor(i => i.Phone)
                .ValidateFor(i => i.Postcode)
                .ValidateFor(i => i.Remark)
                .ValidateFor(i => i.ShippingTrackingCode)
                .ToMetadata();

            // Only enabled payment methods are offered. Text and value are both MethodName, so the
            // option value is the method name rather than an id.
            ViewData["Payments"] = Payments.VistorBehavior.QueryPayments(Actor)
                .Where(i => i.IsEnable)
                .OrderBy(i => i.MethodName)
                .Select(i => new SelectListItem { Text = i.MethodName, Value = i.MethodName })
                .AsEnumerable();
            // Passing null to ToSelectableList leaves nothing pre-selected in these lists.
            ViewData["Shippings"] = Shippings.VistorBehavior.QueryShippings(Actor)
                .OrderBy(i => i.Name)
                .ToSelectableList(null);
            ViewData["Countries"] = Countries.VistorBehavior.QueryCountries(Actor)
                .ToSelectableList(null);
            ViewData["InvoiceCountries"] = Countries.VistorBehavior.QueryCountries(Actor)
                .ToSelectableList(null);

            // The blank model is an IOrder resolved from ObjectContainer.
            return View(ObjectContainer.CreateInstance<IOrder>());
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this post. A valid model
        /// is handed to EditorBehavior.Post, and the reply is JSON true. Otherwise the reply is
        /// JSON holding the ModelState error messages.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Create(IOrder order)
        {
            if (ModelState.IsValid)
            {
                Orders.EditorBehavior.Post(Actor, order);

                return Json(true);
            }
            else
            {
                return Json(new { Errors = ModelState.GetErrorMessages() });
            }

        }

        /// <summary>
        /// Matches the keyword against the product name or the text of the product id. It returns
        /// one row per sale item, so a product with three sale items gives three rows. Rows are
        /// sorted by product id, then by sale item id, both descending, and capped at PageSize. The
        /// current thread culture name is sent alongside the rows.
        /// </summary>
        public ActionResult SearchProducts(string keyword)
        {
            var products = Products.VistorBehavior.QueryProducts(Actor)
                .Where(i => i.Name.Contains(keyword) || i.Id.ToString().Contains(keyword));

            var results = products
                .SelectMany(i => i.SaleItems.Select(m => new
                {
                    ProductId = i.Id,
                    ProductName = i.Name,
                    Variations = m.ProductVariations.Select(n => new
                    {
                        Name = n.Variation.Name,
                        Value = n.Value
                    }).ToArray(),
                    UnitPrice = m.RetailPrice,
                    SaleItemId = m.Id,
                    SKU = m.SKU,
                    CustomFields = m.Product.ProductCustomFields
                        .Select(n => new
                        {
                            Name = n.CustomField.Name,
                            Value = n.Value
                        })
                        .ToArray()
                }))
                .OrderByDescending(i => i.ProductId)
                .ThenByDescending(i => i.SaleItemId)
                .Take(Configuration.PageSize)
                .ToArray();

            return Json(new { Result = results, Culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// A keyword that parses as an integer matches only that customer id, so "42" never
        /// searches names. A null or empty keyword fails the parse and skips the text filter, so
        /// all customers are returned. Other text is searched in the user name, first name, last
        /// name, full name and mail address.
        /// </summary>
        public ActionResult SearchCustomers(string keyword)
        {
            var customers = Telnoren.Commerce.Contexts.Customers.VistorBehavior.QueryCustomers(Actor);
            var id = default(int);
            if (int.TryParse(keyword, out id))
            {
                customers = customers.Where(i => i.Id == id);
            }
            else
            {
                if (!string.IsNullOrEmpty(keyword))
                {
                    customers = customers.Where(i =>
                                i.UserName.Contains(keyword)
                             || i.FirstName.Contains(keyword)
                             || i.LastName.Contains(keyword)
                             || (i.FirstName + " " + i.LastName).Contains(keyword)
                             || i.MailAddress.Contains(keyword)
                    );
                }
            }

            // Rows are ordered by id descending and cut to PageSize. Each row includes the
            // customer's address book entries, so the editor can fill in the shipping fields from
            // them.
            var results = customers.OrderByDescending(i => i.Id).AsQueryable()
                .Select(i => new
                {
                    Id = i.Id,
                    Name = i.FirstName + " " + i.MiddleName + " " + i.LastName,
                    Mail = i.MailAddress,
                    Telephone = i.Telphone,
                    CountryCode = i.Country.CountryCode,
                    CountryName = i.Country.CountryName,
                    City = i.City,
                    AddressBooks = i.Addresses.Select(n => new
                    {
                        Name = n.FirstName + " " + n.LastName,
                        Id = n.Id,
                        FirstName = n.FirstName,
                        LastName = n.LastName,
                        CountryCode = n.Country.CountryCode,
                        CountryName = n.Country.CountryName,
                        City = n.City,
                        Address1 = n.Address1,
                        Address2 = n.Address2,
                        Postcode = n.Postcode,
                        State = n.State,
                        Phone = n.Phone
                    }).ToArray()
                })
                .Take(Telnoren.Commerce.Configuration.PageSize)
                .ToArray();

            return Json(results, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// UpdateTotal fills in the order's computed totals, and the reply formats them as currency
        /// ("c") in the current culture. For example, with SubTotal 100, ShippingCost 10,
        /// PaymentMethodCost 2, TotalTaxCost 5 and TotalDiscount 7, the reply shows ShippingCost
        /// 12, SaleTotal 112, Total 117 and GrandTotal 110.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Calculate(IOrder order)
        {
            Orders.EditorBehavior.UpdateTotal(Actor, order);

            return Json(new
            {
                Result = new
                {
                    SubTotal = order.SubTotal.ToString("c"),
                    ShippingCost = (order.ShippingCost + order.PaymentMethodCost).ToString("c"),
                    SaleTotal = (order.SubTotal + order.ShippingCost + order.PaymentMethodCost).ToString("c"),
                    Total = (order.SubTotal + order.ShippingCost + order.PaymentMethodCost + order.TotalTaxCost).ToString("c"),
                    Discount = order.TotalDiscount.ToString("c"),
                    GrandTotal = (order.SubTotal + order.ShippingCost + order.PaymentMethodCost + order.TotalTaxCost - order.TotalDiscount).ToString("c")
                }
            });
        }

        #endregion

        /// <summary>
        /// OrderCommand.ChangeStatus failures are mapped to localized messages: an
        /// ArgumentNullException means an invalid order, and a KeyNotFoundException means an
        /// unknown id. Any other exception propagates. Success returns JSON true.
        /// </summary>
        [HttpPost]
        public ActionResult ChangeStatus(IOrder order, OrderStatus status)
        {
            try
            {
                OrderCommand.ChangeStatus(order, status);
            }
            catch (ArgumentNullException)
            {
                return Json(new { Errors = "The order is invalid.".Localize() });
            }
            catch (KeyNotFoundException)
            {
                return Json(new { Errors = "The order id cannot be found.".Localize() });
            }

            return Json(true);
        }

        /// <summary>
        /// Follows the same error mapping as ChangeStatus, applied to OrderCommand.UpdateRemark.
        /// </summary>
        [HttpPost]
        public ActionResult UpdateRemark(IOrder order, string remark)
        {
            try
            {
                OrderCommand.UpdateRemark(order, remark);
            }
            catch (ArgumentNullException)
            {
                return Json(new { Errors = "The order is invalid.".Localize() });
            }
            catch (KeyNotFoundException)
            {
                return Json(new { Errors = "The order id cannot be found.".Localize() });
            }

            return Json(true);
        }
    }
}
