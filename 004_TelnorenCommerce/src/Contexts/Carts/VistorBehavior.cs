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
        /// Returns an open cart for the current visitor and never returns null. When no usable cart
        /// is found, a new one is created and saved.
        /// </summary>
        public static ICart OpenCart(this IVistor actor, int? cartId)
        {
            ICart rs = null;

            var connectUser = Telnoren.IoC.ContextContainer.Current.Resolve<Telnoren.Connect.User>();
            ICustomer current_customer = null;
            if (connectUser != null)
                current_customer = connectUser.GetCustomer();

            var services = Telnoren.IoC.ContextContainer.Current.Resolve<ICartRepository>();

            if (current_customer == null)
            {
                if (cartId.HasValue)
                {
                    // A guest can only reopen an unordered cart that has no owner, so a guest can
                    // never load a customer's cart by id.
                    rs = QueryCarts(actor)
                        .Where(i => i.Id == cartId.Value && i.IsOrdered == false && i.Customer == null)
                        .FirstOrDefault();
                }

                if (rs == null)
                {
                    rs = Telnoren.IoC.ObjectContainer.CreateInstance<ICart>();
                    rs.CreateDate = DateTime.Now;

                    services.Post(rs);
                }
            }
            else
            {
                if (cartId.HasValue)
                {
                    // A signed-in customer may reopen their own cart or an unowned guest cart. A
                    // cart owned by a different customer is ignored.
                    rs = services.Carts
                      .Where(i => i.Id == cartId.Value && i.IsOrdered == false && (i.Customer == null || i.Customer.Id == current_customer.Id))
                      .FirstOrDefault();

                    // An unowned guest cart is claimed by the customer who signed in, so it
                    // follows them from then on.
                    if (rs != null && rs.Customer == null)
                    {
                        rs.Customer = current_customer;
                        services.Put(rs);
                    }
                }

                if (rs == null)
                {
                    // Without a usable id, the customer's newest unordered cart is used, chosen by
                    // CreateDate.
                    rs = services.Carts
                       .Where(i => i.Customer != null && i.Customer.Id == current_customer.Id && i.IsOrdered == false)
                       .OrderByDescending(i => i.CreateDate)
                       .FirstOrDefault();

                    if (rs == null)
                    {
                        rs = Telnoren.IoC.ObjectContainer.CreateInstance<ICart>();
                        rs.Customer = current_customer;
                        rs.CreateDate = DateTime.Now;

                        services.Post(rs);
                    }
                }
            }

            return rs;
        }

        /// <summary>
        /// Complete calculation first
        /// </summary>
        public static void Post(this IVistor actor, ICart cart)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    var repo = Telnoren.IoC.ContextContainer.Current.Resolve<ICartRepository>();

                    // Calculation runs inside the transaction, so a failure here stops the cart
                    // from being saved.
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

        /// <summary>
        /// Marks the cart as ordered and copies it into a new order with status PaymentPending.
        /// Both changes commit together or both roll back.
        /// </summary>
        public static IOrder Order(this IVistor actor, ICart cart)
        {
            using (var context = Telnoren.IoC.ObjectContainer.CreateInstance<Telnoren.Domain.TransactionContext>())
            {
                try
                {
                    // Once ordered, the cart no longer matches the IsOrdered == false filters in
                    // OpenCart, so the next OpenCart call starts a fresh cart.
                    cart.IsOrdered = true;
                    // Put recalculates the totals before they are copied, and it opens its own
                    // transaction inside this one.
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
                    // Throws if no payment or shipping has been set on the cart, and that rolls
                    // back the whole order.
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

                    foreach (var cart_item in cart.CartItems)
                    {
                        var order_item = Telnoren.IoC.ObjectContainer.CreateInstance<IOrderItem>();
                        order_item.Discount = cart_item.Discount;
                        order_item.Order = order;

                        // Custom fields and variations are copied as plain name and value text, so
                        // the order keeps them even if the product changes later.
                        foreach (var product_field in cart_item.Product.ProductCustomFields)
                        {
                            var field = Telnoren.IoC.ObjectContainer.CreateInstance<IOrderItemCustomField>();
                            field.Name = product_field.CustomField.Name;
                            field.Value = product_field.Value;
                            order_item.OrderItemCustomFields.Add(field);
                        }

                        foreach (var variation in cart_item.SaleItem.ProductVariations)
                        {
                            var _variation = Telnoren.IoC.ObjectContainer.CreateInstance<IOrderItemVariation>();
                            _variation.Name = variation.Variation.Name;
                            _variation.Value = variation.Value;
                            order_item.OrderItemVariations.Add(_variation);
                        }

                        order_item.ProductId = cart_item.Product.Id;
                        order_item.ProductName = cart_item.ProductName;
                        order_item.Quantity = cart_item.Quantity;
                        order_item.UnitPrice = cart_item.UnitPrice;
                        order_item.SaleItemId = cart_item.SaleItem.Id;
                        order_item.SKU = cart_item.SKU;
                        order_item.SubTotal = cart_item.SubTotal;
                        order_item.TaxCost = cart_item.TaxCost;
                        order_item.Total = cart_item.Total;
                        order.OrderItems.Add(order_item);
                    }

                    var orders = Telnoren.IoC.ContextContainer.Current.Resolve<IOrderRepository>();
                    orders.Post(order);

                    context.Commit();
                    return order;
                }
                catch
                {
                    context.Rollback();
                    throw;
                }
            }
        }
    }
}
