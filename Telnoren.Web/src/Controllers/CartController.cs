/*
 * Runs a shopping cart and a three-step checkout in ASP.NET MVC. The cart page lists items and
 * takes quantity edits, Add and Remove change single lines, and the checkout moves from Checkout
 * (addresses) to Payment (shipping method, payment method, coupon) to Pay (review and purchase).
 * GET actions fill ViewBag through the private Bind helpers before rendering. The checkout POST
 * actions save their input through a new CartService and then redirect to the next step's GET
 * action. Each action builds its own CartService or ItemService, so whatever carries the cart
 * between requests sits behind those services and OpenCart, not in this controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Telnoren.Commerce.Services;
using Telnoren.Web.Mvc;

namespace Telnoren.Web.Controllers
{
    public class CartController : ControllerBase
    {
        /// <summary>
        /// Shows the cart; BindCartItems supplies the formatted rows and OpenCart the model.
        /// </summary>
        public ActionResult Index()
        {
            BindViewData();
            BindCartLinks();
            BindCartItems();
            return View(OpenCart());
        }

        /// <summary>
        /// Applies the posted quantities, then renders the cart view directly with freshly bound
        /// data instead of redirecting.
        /// </summary>
        [HttpPost]
        public ActionResult Index(List<CartItem> cartItems)
        {
            Dictionary<int, int> saleItemQuantities = new Dictionary<int, int>();
            // The form posts a comma-separated list of sale item ids in "Id", and each id's
            // quantity in its own field named "Id_{id}_Quantity", e.g. Id "3,7" with Id_3_Quantity
            // "2" and Id_7_Quantity "5" gives {3:2, 7:5}.
            string ids = Request["Id"];
            // With no Id value nothing is updated and the page is only re-rendered.
            if (!string.IsNullOrEmpty(ids))
            {
                string[] idArray = ids.Split(',');
                foreach (string itemId in idArray)
                {
                    var id = 0;
                    var quantity = 0;
                    var quantityText = Request["Id_" + itemId + "_Quantity"];
                    // An id whose quantity field is absent or empty is skipped. So is an id or
                    // quantity text that fails int.TryParse, e.g. Id "3,x" with a non-empty
                    // Id_x_Quantity keeps only 3.
                    if (!string.IsNullOrEmpty(quantityText))
                    {
                        if (int.TryParse(itemId, out id) &&
                       int.TryParse(quantityText, out quantity))
                        {
                            // A repeated id such as Id "3,3" makes Dictionary.Add throw
                            // ArgumentException, which this action does not catch. Zero or
                            // negative quantities are passed on unchanged.
                            saleItemQuantities.Add(id, quantity);
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }

            // A service is created only when at least one pair parsed, and each pair goes to
            // UpdateItemQuntity in its own call.
            if (saleItemQuantities.Count > 0)
            {
                CartService service = new CartService();
                foreach (var itemQuantity in saleItemQuantities)
                {
                    service.UpdateItemQuntity(itemQuantity.Key, itemQuantity.Value);
                }
            }

            BindViewData();
            BindCartLinks();
            BindCartItems();
            return View(OpenCart());
        }

        /// <summary>
        /// Adds amount units of a sale item and returns to the cart page; the cart rows link here
        /// with amount 1.
        /// </summary>
        public ActionResult Add(int saleItemId, int amount)
        {
            CartService service = new CartService();
            service.AddItem(saleItemId, amount);
            return Redirect(Url.Action<CartController>(m => m.Index()));
        }

        /// <summary>
        /// The id is the cart line's Id, not the sale item id. BindCartItems links here with the
        /// line's full quantity to drop the line, or with 1 to remove a single unit.
        /// </summary>
        public ActionResult Remove(int id, int quantity)
        {
            CartService service = new CartService();
            service.RemoveItem(id, quantity);
            return Redirect(Url.Action<CartController>(m => m.Index()));
        }

        /// <summary>
        /// Builds the address form with the shipping and payment lists preselected from the values
        /// already saved for this cart.
        /// </summary>
        [Authorize(Roles = "Customer")]
        public ActionResult Checkout()
        {
            BindViewData();
            BindCartLinks();
            BindAddresses();

            var service = new CartService();
            var shippingInfo = service.GetShippingInfo();
            BindShippingItems(shippingInfo.Shipping);
            BindShippingCountryItems(shippingInfo.Country);
            var paymentInfo = service.GetPaymentInfo();
            BindPaymentCountryItems(paymentInfo.InvoiceCountry);
            BindPaymentItems(paymentInfo.Payment);

            ViewBag.Shipping = shippingInfo;
            ViewBag.Payment = paymentInfo;
            return View(new AddressInfo { Shipping = shippingInfo, Payment = paymentInfo });
        }

        /// <summary>
        /// Shipping details are saved first. The invoice fields are then filled from them when the
        /// checkbox posts "on", the value a checked checkbox sends when it has no value attribute.
        /// </summary>
        [Authorize(Roles = "Customer")]
        [HttpPost]
        public ActionResult Checkout(ShippingInfo info,PaymentInfo paymentInfo)
        {
            CartService service = new CartService();
           
            service.Update(info);

            bool sameAsShipping = (Request["SameAsShippingAddress"] == "on");
            if (sameAsShipping)
            {
                paymentInfo.InvoiceFirstName = info.FirstName;
                paymentInfo.InvoiceLastName = info.LastName;
                paymentInfo.InvoicePhone = info.Phone;
                paymentInfo.InvoicePostcode = info.Postcode;
                paymentInfo.InvoiceState = info.State;
                paymentInfo.InvoiceAddress1 = info.Address1;
                paymentInfo.InvoiceAddress2 = info.Address2;
                paymentInfo.InvoiceCity = info.City;
                paymentInfo.InvoiceCountry = info.Country;
            }

            // UseInvoiceAddress is true only when the box was left unchecked, so the separately
            // entered invoice address is used.
            paymentInfo.UseInvoiceAddress = !sameAsShipping;
            service.Update(paymentInfo);
           


            return Redirect(Url.Action<CartController>(m => m.Payment()));
        }

        /// <summary>
        /// Shows the method choices, preselecting the saved shipping id and payment name.
        /// </summary>
        [Authorize(Roles = "Customer")]
        public ActionResult Payment()
        {
            BindViewData();
            BindCartLinks();

            CartService service = new CartService();
            var shippingInfo = service.GetShippingInfo();
            BindShippingItems(shippingInfo.Shipping);

            var paymentInfo = service.GetPaymentInfo();
            BindPaymentItems(paymentInfo.Payment);

            return View(paymentInfo);
        }

        /// <summary>
        /// Only Shipping, Payment and Coupon are read from the posted models.
        /// </summary>
        [HttpPost,Authorize(Roles = "Customer")]
        public ActionResult Payment(ShippingInfo shippingInfo, PaymentInfo paymentInfo)
        {
            CartService service = new CartService();
            service.UpdateShippingAndPaymentMethod(shippingInfo.Shipping, paymentInfo.Payment,paymentInfo.Coupon);
            return Redirect(Url.Action<CartController>(m => m.Pay()));
        }

        
        /// <summary>
        /// Review page: the cart rows plus the saved shipping and payment details in ViewBag.
        /// </summary>
        [Authorize(Roles = "Customer")]
        public ActionResult Pay()
        {
            BindViewData();
            BindCartLinks();
            BindCartItems();

            CartService service = new CartService();
            ViewBag.ShippingInfo = service.GetShippingInfo();
            ViewBag.PaymentInfo=service.GetPaymentInfo();

            return View(OpenCart());
        }

        /// <summary>
        /// Places the order; a failure sends the user to Account/Error with the exception text, and
        /// success without a redirect from the payment step lands on the home page.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "Customer")]
        public ActionResult Pay(string remark)
        {
            // An absolute URL is built with the scheme fixed to http on the request's host, so it
            // can be handed to Purchase as the place to return to.
            string continueUrl = Url.RouteUrl("web_account_order_thankyou", null, "http", Request.Url.Host);
            CartService cartService = new CartService();
            try
            {
                cartService.Purchase(remark, continueUrl);
            }
            // A payment add-in that redirects ends the response with a ThreadAbortException; Mono
            // does not always raise it again after the catch below, so it is let through here.
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                return Redirect(Url.Action("Error", "Account", new { message = ex.Message }));
            }

            return Redirect(Url.Action<HomeController>(m => m.Index()));
        }

        // Helper functions
        private void BindCartItems()
        {
            // Amounts are formatted with "c" in the current culture, and TotalPrice is SubTotal
            // minus Discount, e.g. 20.00 − 5.00 gives 15.00. Select is deferred, so the projection
            // and its Url.Action calls run when the view enumerates CartItems.
            Cart cart = OpenCart();
            ViewBag.CartItems = cart.Items
                .Select(i =>
                    new
                    {
                        TotalDiscount = i.Discount.ToString("c"),
                        Id = i.Id,
                        Image = i.Image,
                        ProductId = i.ProductId,
                        ProductName = i.ProductName,
                        ProductUrl = Url.Action<ProductController>(m => m.View(i.ProductId, null)),
                        Quantity = i.Quantity,
                        SaleItemId = i.SaleItemId,
                        SubTotal = i.SubTotal.ToString("c"),
                        TaxCost = i.TaxCost.ToString("c"),
                        TotalPrice = (i.SubTotal - i.Discount).ToString("c"),
                        UnitPrice = i.UnitPrice.ToString("c"),
                        Sku = i.Sku,
                        RemoveUrl = Url.Action<CartController>(m => m.Remove(i.Id, i.Quantity)),
                        RemoveOneUrl = Url.Action<CartController>(m => m.Remove(i.Id, 1)),
                        AddUrl = Url.Action<CartController>(m => m.Add(i.SaleItemId, 1))
                    });
        }

        private void BindAddresses()
        {
            CartService service = new CartService();
            ViewBag.Addresses = service.GetCurrentAddresses();
        }

        /// <summary>
        /// Defaults to int.MinValue when no id is given; Checkout and Payment always pass the saved
        /// Shipping value.
        /// </summary>
        private void BindShippingItems(int id = int.MinValue)
        {
            ItemService service = new ItemService();
            ViewBag.ShippingItems = service.GetShippings(id);
        }

        private void BindCountryItems(string name = null)
        {
            ItemService service = new ItemService();
            var cart = OpenCart();
            ViewBag.CountryItems = service.GetCountries(name);
        }
        /// <summary>
        /// Shipping and invoice countries use separate ViewBag keys, so each list can preselect a
        /// different country.
        /// </summary>
        private void BindShippingCountryItems(string name = null)
        {
            ItemService service = new ItemService();
            var cart = OpenCart();
            ViewBag.ShippingCountryItems = service.GetCountries(name);
        }

        private void BindPaymentCountryItems(string name = null)
        {
            ItemService service = new ItemService();
            var cart = OpenCart();
            ViewBag.PaymentCountryItems = service.GetCountries(name);
        }

        /// <summary>
        /// Payment methods are preselected by name rather than by id.
        /// </summary>
        private void BindPaymentItems(string name = null)
        {
            ItemService service = new ItemService();
            ViewBag.PaymentItems = service.GetPayments(name);
        }

        /// <summary>
        /// Navigation links for every step, from home to Pay, shared by the cart and checkout
        /// views.
        /// </summary>
        private void BindCartLinks()
        {
            ViewBag.CartLinks = new
            {
                HomeUrl = Url.Action<HomeController>(m => m.Index()),
                ShoppingCartUrl = Url.Action<CartController>(m => m.Index()),
                CheckoutUrl = Url.Action<CartController>(m => m.Checkout()),
                PaymentUrl = Url.Action<CartController>(m => m.Payment()),
                PayUrl = Url.Action<CartController>(m => m.Pay()),
            };
        }
    }
}
