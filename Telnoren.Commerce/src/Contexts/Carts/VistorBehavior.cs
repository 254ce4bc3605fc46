/*
 * Cart operations for a visitor. OpenCart finds or creates the cart for an anonymous or signed-in
 * shopper. Post and Put run the calculator before saving, and Delete removes a cart; each of the
 * three runs in its own transaction context. Order marks the cart as ordered, saves it through
 * Put, copies a snapshot of the cart and its items into a new order and saves that order. Every
 * write method except OpenCart rolls back and rethrows on any exception, so callers see the
 * original error.
 */
using System;
using System.Linq;
using Telnoren.Commerce.Carts;
using Telnoren.Commerce.Carts.Calculation;
using Telnoren.Commerce.Orders;
using Telnoren.Connect;

namespace Telnoren.Commerce.Contexts.Carts
{
    public static class VistorBehavior
    {
        public static IQueryable<ICart> QueryCarts(this IVistor actor)
        {
            return Telnoren.IoC.ContextContainer.Current.Resolve<ICartRepository>().Carts;
        }

        /// <summary>
        /// Returns an unordered cart for the current shopper and never returns null. Anonymous:
        /// cartId must match an unordered cart with no customer, or a new cart is created. Signed
        /// in: cartId may match an unordered cart that is anonymous or the customer's own, and an
        /// anonymous match is claimed. Otherwise the customer's newest unordered cart is used, or a
        /// new one is created. Example: a signed-in customer passing the id of another customer's
        /// cart gets no match there and falls through to their own latest cart.
        /// </summary>
        public static ICart OpenCart(this IVistor actor, int? cartId)
        {
            ICart cart = null;

            // A null Connect user, or a user with no customer, sends the call down the anonymous
            // path.
            var connectUser = Telnoren.IoC.ContextContainer.Current.Resolve<Telnoren.Connect.User>();
            ICustomer customer = null;
            if (connectUser != null)
                customer = connectUser.GetCustomer();

            var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICartRepository>();

            if (customer == null)
            {
                if (cartId.HasValue)
                {
                    cart = QueryCarts(actor)
                        .Where(i => i.Id == cartId.Value && i.IsOrdered == false && i.Customer == null)
                        .FirstOrDefault();
                }

                if (cart == null)
                {
                    // New carts are saved straight through the repository, so neither the
                    // calculator nor a transaction context runs here.
                    cart = Telnoren.IoC.ObjectContainer.CreateInstance<ICart>();
                    cart.CreateDate = DateTime.Now;

                    repo.Post(cart);
                }
            }
            else
            {
                if (cartId.HasValue)
                {
                    cart = repo.Carts
                      .Where(i => i.Id == cartId.Value && i.IsOrdered == false && (i.Customer == null || i.Customer.Id == customer.Id))
                      .FirstOrDefault();

                    // Claims an anonymous cart for the signed-in customer, so later lookups by
                    // customer find it.
                    if (cart != null && cart.Customer == null)
                    {
                        cart.Customer = customer;
                        repo.Put(cart);
                    }
                }

                if (cart == null)
                {
                    // The newest unordered cart of this customer by CreateDate wins when several
                    // exist.
                    cart = repo.Carts
                       .Where(i => i.Customer != null && i.Customer.Id == customer.Id && i.IsOrdered == false)
                       .OrderByDescending(i => i.CreateDate)
                       .FirstOrDefault();

                    if (cart == null)
                    {
                        cart = Telnoren.IoC.ObjectContainer.CreateInstance<ICart>();
                        cart.Customer = customer;
                        cart.CreateDate = DateTime.Now;

                        repo.Post(cart);
                    }
                }
            }

            return cart;
        }

        /// <summary>
        /// Complete calculation first
        /// </summary>
        public static void Post(this IVistor actor, ICart cart)
        {
            // Calculate runs before the repository save, so stored totals match the cart's items.
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICartRepository>();

                    Calculator.Calculate(cart);
                    repo.Post(cart);

                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Complete calculation first
        /// </summary>
        public static void Put(this IVistor actor, ICart cart)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICartRepository>();

                    // Recalculates before updating; Order relies on this so that the totals it
                    // copies are current.
                    Calculator.Calculate(cart);
                    repo.Put(cart);

                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }

        public static void Delete(this IVistor actor, ICart cart)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICartRepository>();
                    // Removes the cart without recalculating; only this one repository call is
                    // inside the transaction.
                    repo.Delete(cart);
                    context.Commit();
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }

        public static IOrder Order(this IVistor actor, ICart cart)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    // The flag is set before Put, so the saved cart no longer matches OpenCart's
                    // lookups, which all require IsOrdered to be false.
                    cart.IsOrdered = true;
                    Put(actor, cart);

                    var order = Telnoren.IoC.ObjectContainer.CreateInstance<IOrder>();
                    order.Address1 = cart.Address1;
                    order.Address2 = cart.Address2;
                    order.Cart = cart;
                    order.City = cart.City;
                    order.Country = cart.Country;
                    order.Coupon = cart.Coupon;
                    order.Customer = cart.Customer;
                    order.Discount = cart.Discount;
                    order.FirstName = cart.FirstName;
                    order.InsuredAmount = cart.InsuredAmount;
                    order.InvoiceAddress1 = cart.InvoiceAddress1;
                    order.InvoiceAddress2 = cart.InvoiceAddress2;
                    order.InvoiceCity = cart.InvoiceCity;
                    order.InvoiceCountry = cart.InvoiceCountry;
                    order.InvoiceFirstName = cart.InvoiceFirstName;
                    order.InvoiceLastName = cart.InvoiceLastName;
                    order.InvoicePhone = cart.InvoicePhone;
                    order.InvoicePostcode = cart.InvoicePostcode;
                    order.InvoiceState = cart.InvoiceState;
                    order.LastName = cart.LastName;
                    order.OrderDate = DateTime.Now;
                    order.OrderStatus = OrderStatus.PaymentPending;
                    order.PaymentMethodCost = cart.PaymentMethodCost;
                    // Payment and Shipping must be set on the cart; a null here throws, and the
                    // catch below rolls back. Only the method name and shipping id are copied.
                    order.PaymentName = cart.Payment.MethodName;
                    order.Phone = cart.Phone;
                    order.Postcode = cart.Postcode;
                    order.Remark = cart.Remark;
                    order.ShippingCost = cart.ShippingCost;
                    order.ShippingId = cart.Shipping.Id;
                    order.State = cart.State;
                    order.SubTotal = cart.SubTotal;
                    order.Total = cart.Total;
                    order.TotalDiscount = cart.TotalDiscount;
                    order.TotalTaxCost = cart.TotalTaxCost;

                    // Each cart item becomes an order item. Product custom fields and sale item
                    // variations are copied as name/value pairs, so the order keeps the values
                    // current at ordering time.
                    foreach (var cartItem in cart.CartItems)
                    {
                        var orderItem = Telnoren.IoC.ObjectContainer.CreateInstance<IOrderItem>();
                        orderItem.Discount = cartItem.Discount;
                        orderItem.Order = order;

                        foreach (var productField in cartItem.Product.ProductCustomFields)
                        {
                            var field = Telnoren.IoC.ObjectContainer.CreateInstance<IOrderItemCustomField>();
                            field.Name = productField.CustomField.Name;
                            field.Value = productField.Value;
                            orderItem.OrderItemCustomFields.Add(field);
                        }

                        foreach (var variation in cartItem.SaleItem.ProductVariations)
                        {
                            var itemVariation = Telnoren.IoC.ObjectContainer.CreateInstance<IOrderItemVariation>();
                            itemVariation.Name = variation.Variation.Name;
                            itemVariation.Value = variation.Value;
                            orderItem.OrderItemVariations.Add(itemVariation);
                        }

                        orderItem.ProductId = cartItem.Product.Id;
                        orderItem.ProductName = cartItem.ProductName;
                        orderItem.Quantity = cartItem.Quantity;
                        orderItem.UnitPrice = cartItem.UnitPrice;
                        orderItem.SaleItemId = cartItem.SaleItem.Id;
                        orderItem.SKU = cartItem.SKU;
                        orderItem.SubTotal = cartItem.SubTotal;
                        orderItem.TaxCost = cartItem.TaxCost;
                        orderItem.Total = cartItem.Total;
                        order.OrderItems.Add(orderItem);
                    }

                    // The order is saved with its items attached and committed before it is
                    // returned.
                    var orders = Telnoren.IoC.ContextContainer.Current.Resolve<IOrderRepository>();
                    orders.Post(order);

                    context.Commit();
                    return order;
                }
                catch
                {
                    // Rollback runs for failures anywhere in the block, including inside Put or
                    // while copying items.
                    context.Rollback();
                    throw;
                }
            }
        }
    }
}
