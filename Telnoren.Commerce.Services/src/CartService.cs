/*
 * Keeps a visitor's shopping cart across requests by storing its id in a cookie, and every method
 * except GetCurrentAddresses reopens the cart through the carts context by that id. The methods
 * that change the cart write it back with Put. GetCartId reads the id from the request cookie, or
 * from the response cookie so a cart opened earlier in the same request is found; OpenCart
 * rewrites that cookie for seven days and maps the stored cart to a Cart model. Shipping and
 * payment details travel in ShippingInfo and PaymentInfo, plain property bags copied to and from
 * the cart. Purchase turns the cart into an order, expires the cookie, and hands the order to a
 * payment add-in whose Name matches, if one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Telnoren.Commerce.Contexts.Carts;
using Telnoren.Commerce.Contexts.Products;
using Telnoren.Commerce.Orders;
using Telnoren.Commerce.Carts;
using Telnoren.Commerce.Customers;
using Telnoren.IoC;
using Telnoren.Commerce.Contexts.Orders;
using Telnoren.Commerce.Contexts.Shippings;
using Telnoren.Commerce.Contexts.Payments;
using Telnoren.Commerce.Contexts.Countries;
using Telnoren.Commerce.Contexts.Customers;
using Telnoren.Connect;
using Telnoren.Commerce.Contexts.ShopSettings;

namespace Telnoren.Commerce.Services
{
    public class CartService : ServiceBase
    {
        /// <summary>
        /// Cookie name shared by GetCartId, OpenCart and Close, so all three read and write the
        /// same cookie.
        /// </summary>
        static string CartIdOnClient = "__CartId__";

        /// <summary>
        /// Returns the cart id the browser holds, or null when there is none, so the carts context
        /// receives null instead of a made-up id.
        /// </summary>
        int? GetCartId()
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies[CartIdOnClient];
            // A missing or blank request cookie falls back to the response cookie, which carries
            // an id OpenCart already set during this request.
            if (cookie == null || string.IsNullOrWhiteSpace(cookie.Value))
            {
                cookie = HttpContext.Current.Response.Cookies[CartIdOnClient];
            }
                
            if (cookie != null)
            {
                int id;
                // A value that does not parse as an int, such as an empty one, ends in null rather
                // than an exception.
                if (int.TryParse(cookie.Value, out id))
                {
                    return id;
                }
            }

            return null;
        }

        /// <summary>
        /// Opens the visitor's cart, makes sure the browser keeps its id, and returns a Cart model
        /// with item lines and totals.
        /// </summary>
        public Cart OpenCart()
        {
            var cart = Contexts.Carts.VistorBehavior.OpenCart(Actor, GetCartId());

            // Whatever id the context returns is written back. If it opened a new cart because the
            // old id was absent, the browser learns the new id here.
            HttpCookie cookie = HttpContext.Current.Response.Cookies[CartIdOnClient];
            if (cookie == null)
            {
                cookie = new HttpCookie(CartIdOnClient);
                HttpContext.Current.Response.AppendCookie(cookie);
            }

            cookie.Value = cart.Id.ToString();
            // Expiry moves to seven days from now on every call, so a cart seen regularly keeps
            // its cookie; path "/" makes every page of the site send it.
            cookie.Expires = DateTime.Now.AddDays(7);
            cookie.Path = "/";

            // UnitPrice and Sku are read from the linked sale item at this moment, not from the
            // values stored on the cart line. Each item image comes from GetCartItemImageUrl.
            return new Cart
            {
                Id = cart.Id,
                Items = cart.CartItems.Select(m => new CartItem
                            {
                                Discount = m.Discount,
                                Id = m.Id,
                                Image = GetCartItemImageUrl(m.Product.ProductImages),
                                ProductId = m.Product.Id,
                                ProductName = m.ProductName,
                                Quantity = m.Quantity,
                                SaleItemId = m.SaleItem.Id,
                                SubTotal = m.SubTotal,
                                TaxCost = m.TaxCost,
                                UnitPrice = m.SaleItem.RetailPrice,
                                Sku = m.SaleItem.SKU,
                                Total = m.Total
                            }).ToList(),
                OrderDiscount = cart.Discount,
                PaymentMethodCost = cart.PaymentMethodCost,
                ShippingCost = cart.ShippingCost,
                SubTotal = cart.SubTotal,
                TaxCost = cart.TotalTaxCost,
                TotalDiscount = cart.TotalDiscount,
                Total = cart.Total
            };
        }

        /// <summary>
        /// Returns the addresses of the customer whose UserName equals the resolved user's Name. It
        /// returns an empty sequence when no user is resolved or no customer matches.
        /// </summary>
        public IEnumerable<IAddress> GetCurrentAddresses()
        {
            var user = ContextContainer.Current.Resolve<User>();
            if (user == null)
            {
                return Enumerable.Empty<IAddress>();
            }

            var customer = Contexts.Customers.VistorBehavior.QueryCustomers(Actor).Where(i => i.UserName == user.Name).FirstOrDefault();

            if (customer == null)
            {
                return Enumerable.Empty<IAddress>();
            }
            else
            {
                return customer.Addresses;
            }
        }

        /// <summary>
        /// Expires the cart cookie by adding one with value "-1" and an expiry seven days in the
        /// past, so the browser drops it; the stored cart is not touched here.
        /// </summary>
        void Close()
        {
            HttpCookie cookie = new HttpCookie(CartIdOnClient, "-1");
            cookie.Expires = DateTime.Now.AddDays(-7);
            HttpContext.Current.Response.Cookies.Add(cookie);
        }

        /// <summary>
        /// When no shipping method is set, Shipping is -1 and ShippingName is empty, which Update
        /// treats as leaving the method as it is.
        /// </summary>
        public ShippingInfo GetShippingInfo()
        {
            var cart = Contexts.Carts.VistorBehavior.OpenCart(Actor, GetCartId());

            return new ShippingInfo
            {
                FirstName = cart.FirstName,
                LastName = cart.LastName,
                Phone = cart.Phone,
                Address1 = cart.Address1,
                Address2 = cart.Address2,
                City = cart.City,
                Postcode = cart.Postcode,
                State = cart.State,
                Country = cart.Country,
                Shipping = cart.Shipping == null ? -1 : cart.Shipping.Id,
                ShippingName = cart.Shipping == null ? "" : cart.Shipping.Name
            };
        }

        /// <summary>
        /// Copies the address fields from info onto the cart, then saves it.
        /// </summary>
        public void Update(ShippingInfo info)
        {
            var cart = Contexts.Carts.VistorBehavior.OpenCart(Actor, GetCartId());

            cart.FirstName = info.FirstName;
            cart.LastName = info.LastName;
            cart.Phone = info.Phone;
            cart.Address1 = info.Address1;
            cart.Address2 = info.Address2;
            cart.City = info.City;
            cart.Postcode = info.Postcode;
            cart.State = info.State;
            // info.Country is matched as a country code and the cart stores that country's name;
            // an unknown code stores null.
            cart.Country = Contexts.Countries.VistorBehavior.QueryCountries(Actor).Where(i => i.CountryCode == info.Country).Select(i => i.CountryName).FirstOrDefault();

            // Only a positive id changes the method, so -1 or 0 keeps the current one. A positive
            // id that matches no shipping method sets it to null, because FirstOrDefault finds
            // nothing.
            if (info.Shipping > 0)
            {
                cart.Shipping = Contexts.Shippings.VistorBehavior.QueryShippings(Actor).Where(i => i.Id == info.Shipping).FirstOrDefault();
            }

            Contexts.Carts.VistorBehavior.Put(Actor, cart);
        }

        /// <summary>
        /// Adds quantity of a sale item to the cart. An id that matches no sale item in any product
        /// is ignored and nothing is saved.
        /// </summary>
        public void AddItem(int saleItemId, int quantity)
        {
            var cart = Contexts.Carts.VistorBehavior.OpenCart(Actor, GetCartId());

            ISaleItem saleItem = Contexts.Products.VistorBehavior.QueryProducts(Actor).SelectMany(i => i.SaleItems).Where(i => i.Id == saleItemId).FirstOrDefault();
            if (saleItem == null)
            {
                return;
            }
            // Lines are matched by sale item, so adding the same item again merges into one line:
            // 2 in the cart plus 3 added gives 5.
            ICartItem cartItem = cart.CartItems.Where(i => i.SaleItem.Id == saleItemId).FirstOrDefault();
            if (cartItem == null)
            {
                cartItem = ObjectContainer.CreateInstance<ICartItem>();
                cartItem.SaleItem = saleItem;
                cartItem.Product = saleItem.Product;
                cartItem.Quantity = quantity;

                cart.CartItems.Add(cartItem);
            }
            else
            {
                cartItem.Quantity += quantity;
            }

            // Name, SKU and unit price are refreshed from the catalogue on every add, for new and
            // existing lines alike.
            cartItem.ProductName = saleItem.Product.Name;
            cartItem.SKU = saleItem.SKU;
            cartItem.UnitPrice = saleItem.RetailPrice;

            Contexts.Carts.VistorBehavior.Put(Actor, cart);
        }

        /// <summary>
        /// Takes quantity units off the cart line whose own id is id, which is not the sale item
        /// id. The default of int.MaxValue removes the whole line.
        /// </summary>
        public void RemoveItem(int id, int quantity = int.MaxValue)
        {
            var cart = Contexts.Carts.VistorBehavior.OpenCart(Actor, GetCartId());

            ICartItem cartItem = cart.CartItems.Where(i => i.Id == id).FirstOrDefault();
            if (cartItem != null)
            {
                // Only a strictly larger quantity survives. A line of 5 minus 2 leaves 3, while
                // minus 5 or more removes the line. Nothing is saved when no line matches.
                if (cartItem.Quantity > quantity)
                {
                    cartItem.Quantity -= quantity;
                }
                else
                {
                    cart.CartItems.Remove(cartItem);
                }

                Contexts.Carts.VistorBehavior.Put(Actor, cart);
            }
        }

        /// <summary>
        /// Sets the absolute quantity of a sale item's line, adding the line if needed. A quantity
        /// of zero or less removes the line.
        /// </summary>
        public void UpdateItemQuntity(int saleItemId, int quantity)
        {
            var cart = Contexts.Carts.VistorBehavior.OpenCart(Actor, GetCartId());

            ISaleItem saleItem = Contexts.Products.VistorBehavior.QueryProducts(Actor).SelectMany(i => i.SaleItems).Where(i => i.Id == saleItemId).FirstOrDefault();
            // An unknown sale item only stops the call for a positive quantity. With zero or less
            // it goes on, so a line whose sale item has left the catalogue can still be removed.
            if (saleItem == null && quantity > 0)
            {
                return;
            }
            ICartItem cartItem = cart.CartItems.Where(i => i.SaleItem.Id == saleItemId).FirstOrDefault();
            if (cartItem == null)
            {
                if (quantity > 0)
                {
                    cartItem = ObjectContainer.CreateInstance<ICartItem>();
                    cartItem.SaleItem = saleItem;
                    cartItem.Product = saleItem.Product;
                    cartItem.Quantity = quantity;
                    cart.CartItems.Add(cartItem);
                }
                else
                {
                    // No line and nothing to add: the cart is left unsaved.
                    return;
                }
            }
            else
            {
                if (quantity > 0)
                {
                    cartItem.Quantity = quantity;
                }
                else
                {
                    // Saves and returns here, before the field refresh below, because saleItem may
                    // be null on this path.
                    cart.CartItems.Remove(cartItem);
                    Contexts.Carts.VistorBehavior.Put(Actor, cart);
                    return;
                }
            }

            // Reached only with a positive quantity and a found sale item, so saleItem is not null
            // here.
            cartItem.ProductName = saleItem.Product.Name;
            cartItem.SKU = saleItem.SKU;
            cartItem.UnitPrice = saleItem.RetailPrice;

            Contexts.Carts.VistorBehavior.Put(Actor, cart);
        }

        /// <summary>
        /// Payment holds the method name, or an empty string when the cart has no payment method.
        /// </summary>
        public PaymentInfo GetPaymentInfo()
        {
            var cart = Contexts.Carts.VistorBehavior.OpenCart(Actor, GetCartId());

            return new PaymentInfo
            {
                InvoiceFirstName = cart.InvoiceFirstName,
                InvoiceLastName = cart.InvoiceLastName,
                InvoicePhone = cart.InvoicePhone,
                InvoiceAddress1 = cart.InvoiceAddress1,
                InvoiceAddress2 = cart.InvoiceAddress2,
                InvoiceCity = cart.InvoiceCity,
                InvoicePostcode = cart.InvoicePostcode,
                InvoiceState = cart.InvoiceState,
                InvoiceCountry = cart.InvoiceCountry,
                Payment = cart.Payment == null ? "" : cart.Payment.MethodName,
                Coupon = cart.Coupon,
                UseInvoiceAddress = cart.UseInvoiceAddress
            };
        }

        /// <summary>
        /// Copies the invoice fields, payment method and coupon from info onto the cart, then saves
        /// it.
        /// </summary>
        public void Update(PaymentInfo info)
        {
            var cart = Contexts.Carts.VistorBehavior.OpenCart(Actor, GetCartId());

            cart.UseInvoiceAddress = info.UseInvoiceAddress;
            cart.InvoiceFirstName = info.InvoiceFirstName;
            cart.InvoiceLastName = info.InvoiceLastName;
            cart.InvoicePhone = info.InvoicePhone;
            cart.InvoiceAddress1 = info.InvoiceAddress1;
            cart.InvoiceAddress2 = info.InvoiceAddress2;
            cart.InvoiceCity = info.InvoiceCity;
            cart.InvoicePostcode = info.InvoicePostcode;
            cart.InvoiceState = info.InvoiceState;
            // Like the shipping country, InvoiceCountry arrives as a code and is stored as the
            // matching country name, or null.
            cart.InvoiceCountry = Contexts.Countries.VistorBehavior.QueryCountries(Actor).Where(i => i.CountryCode == info.InvoiceCountry).Select(i => i.CountryName).FirstOrDefault();


            // An empty or null name keeps the current method. A name that matches no enabled
            // payment method clears it to null.
            if (!string.IsNullOrEmpty(info.Payment))
            {
                cart.Payment = Contexts.Payments.VistorBehavior.QueryPayments(Actor).Where(i => i.MethodName == info.Payment && i.IsEnable).FirstOrDefault();
            }
            // The coupon is always overwritten, so a null or empty Coupon removes one already set.
            cart.Coupon = info.Coupon;

            Contexts.Carts.VistorBehavior.Put(Actor, cart);
        }

        /// <summary>
        /// Unlike the Update overloads, both methods are always replaced. An unknown shipping id,
        /// or a payment name that is unknown or disabled, leaves null.
        /// </summary>
        public void UpdateShippingAndPaymentMethod(int shippingMethod, string payment, string couponCode)
        {
            var cart = Contexts.Carts.VistorBehavior.OpenCart(Actor, GetCartId());

            cart.Shipping = Contexts.Shippings.VistorBehavior.QueryShippings(Actor).Where(i => i.Id == shippingMethod).FirstOrDefault();
            cart.Payment = Contexts.Payments.VistorBehavior.QueryPayments(Actor).Where(i => i.MethodName == payment && i.IsEnable).FirstOrDefault();
            cart.Coupon = couponCode;

            Contexts.Carts.VistorBehavior.Put(Actor, cart);
        }

        /// <summary>
        /// Stores the remark and asks the carts context to turn the cart into an order. Returns
        /// that order, or null when no order was made.
        /// </summary>
        public IOrder Purchase(string remark, string thankYouPage)
        {
            var cart = Contexts.Carts.VistorBehavior.OpenCart(Actor, GetCartId());
            cart.Remark = remark;
            var order = Contexts.Carts.VistorBehavior.Order(Actor, cart);
            if (order != null)
            {
                // The cookie is expired only once an order exists, so a failed order leaves the
                // cart reachable.
                Close();
                // Shop settings are read here because TryToPay needs their CurrencyISOCode.
                var setting = Contexts.ShopSettings.VistorBehavior.GetShopSettings(Actor);
                // Every registered payment add-in is created and the first whose Name equals the
                // order's PaymentName is used.
                var paymentMethod = ObjectContainer.CreateInstances<Commerce.AddIn.IPaymentMethod>().Where(i => i.Name == order.PaymentName).FirstOrDefault();
                // Without a payment add-in of the order's payment, the order waits for payment.
                if (paymentMethod != null)
                {
                    // The thank-you URL is set on the add-in before TryToPay, so the payment step
                    // can use it.
                    paymentMethod.ThankYouPageUrl = thankYouPage;
                    paymentMethod.TryToPay(order, setting.CurrencyISOCode);
                }
            }

            return order;
        }

        /// <summary>
        /// Picks one image URL for a cart line, falling back to the configured not-available
        /// thumbnail.
        /// </summary>
        string GetCartItemImageUrl(List<IProductImage> productImages)
        {
            string image = string.Empty;
            if (productImages != null && productImages.Count >= 0)
            {
                // Images are ordered by CoverImage descending and only the first cart URL is
                // taken. An empty list yields null from FirstOrDefault.
                image = productImages.OrderByDescending(n => n.CoverImage).Select(n => ProductImageCommand.CartUrl(n, Configuration.ProductImageFolder)).FirstOrDefault();
            }

            // Null or empty, including when the list was null, falls back to the placeholder
            // thumbnail.
            if (string.IsNullOrEmpty(image))
            {
                return Configuration.ImageNotAvailable_Thumbnail;
            }
            else
                return image;
        }
    }

    /// <summary>
    /// Carries the shipping address and method between callers and CartService. GetShippingInfo
    /// fills Country with the stored country name, while Update reads Country as a country code.
    /// </summary>
    public class ShippingInfo
    {
        private string _firstName;
        private string _lastName;
        private string _phone;
        private string _address1;
        private string _address2;
        private string _city;
        private string _postcode;
        private string _country;
        private string _state;
        /// <summary>
        /// Shipping method id. From GetShippingInfo it is -1 when none is set, and Update only acts
        /// on values above zero.
        /// </summary>
        private int _shipping;
        private string _shippingName;
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                _firstName = value;
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                _lastName = value;
            }
        }

        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                _phone = value;
            }
        }

        public string Address1
        {
            get
            {
                return _address1;
            }
            set
            {
                _address1 = value;
            }
        }

        public string Address2
        {
            get
            {
                return _address2;
            }
            set
            {
                _address2 = value;
            }
        }

        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                _city = value;
            }
        }

        public string Postcode
        {
            get
            {
                return _postcode;
            }
            set
            {
                _postcode = value;
            }
        }

        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                _country = value;
            }
        }

        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public int Shipping
        {
            get
            {
                return _shipping;
            }
            set
            {
                _shipping = value;
            }
        }

        public string ShippingName
        {
            get
            {
                return _shippingName;
            }
            set
            {
                _shippingName = value;
            }
        }
    }

    /// <summary>
    /// Carries invoice address, payment method name, coupon and the UseInvoiceAddress flag between
    /// callers and CartService. InvoiceCountry is read as a code by Update but filled with the
    /// stored name by GetPaymentInfo.
    /// </summary>
    public class PaymentInfo
    {
        private string _invoiceFirstName;
        private string _invoiceLastName;
        private string _invoicePhone;
        private string _invoiceAddress1;
        private string _invoiceAddress2;
        private string _invoiceCity;
        private string _invoicePostcode;
        private string _invoiceCountry;
        private string _invoiceState;
        private string _coupon;
        /// <summary>
        /// Payment method by name. Update ignores it when empty, and GetPaymentInfo returns an
        /// empty string when the cart has no method.
        /// </summary>
        private string _payment;
        private bool _useInvoiceAddress;

        public string InvoiceFirstName
        {
            get
            {
                return _invoiceFirstName;
            }
            set
            {
                _invoiceFirstName = value;
            }
        }

        public string InvoiceLastName
        {
            get
            {
                return _invoiceLastName;
            }
            set
            {
                _invoiceLastName = value;
            }
        }

        public string InvoicePhone
        {
            get
            {
                return _invoicePhone;
            }
            set
            {
                _invoicePhone = value;
            }
        }

        public string InvoiceAddress1
        {
            get
            {
                return _invoiceAddress1;
            }
            set
            {
                _invoiceAddress1 = value;
            }
        }

        public string InvoiceAddress2
        {
            get
            {
                return _invoiceAddress2;
            }
            set
            {
                _invoiceAddress2 = value;
            }
        }

        public string InvoiceCity
        {
            get
            {
                return _invoiceCity;
            }
            set
            {
                _invoiceCity = value;
            }
        }

        public string InvoicePostcode
        {
            get
            {
                return _invoicePostcode;
            }
            set
            {
                _invoicePostcode = value;
            }
        }

        public string InvoiceCountry
        {
            get
            {
                return _invoiceCountry;
            }
            set
            {
                _invoiceCountry = value;
            }
        }

        public string InvoiceState
        {
            get
            {
                return _invoiceState;
            }
            set
            {
                _invoiceState = value;
            }
        }

        public string Coupon
        {
            get
            {
                return _coupon;
            }
            set
            {
                _coupon = value;
            }
        }

        public string Payment
        {
            get
            {
                return _payment;
            }
            set
            {
                _payment = value;
            }
        }

        public bool UseInvoiceAddress
        {
            get
            {
                return _useInvoiceAddress;
            }
            set
            {
                _useInvoiceAddress = value;
            }
        }
    }
}
