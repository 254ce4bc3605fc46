/*
 * Exercises shop-wide data: syncing stored payment methods with the installed add-ins, saving shop
 * settings together with their image sizes, and a support ticket's life from filing through an
 * admin reply to closing and deletion. The assembly attribute runs the tests one at a time, so
 * these tests, which change shared rows such as the payment list and the shop setting, never run
 * alongside others that read those rows. Each test splits its work into separate Shop.Scope calls
 * and reloads in the later ones, so the assertions check stored data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telnoren.Commerce.Contexts.Payments;
using Telnoren.Commerce.Contexts.ShopSettings;
using Telnoren.Commerce.Contexts.SupportTickets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telnoren.Commerce.Tests
{
    public class ShopTests
    {
        [Fact]
        public void Payments_follow_the_installed_add_ins()
        {
            // Shop.Payment gives a method name that the sync is expected to drop, as asserted
            // below.
            var stale = Shop.Payment();
            // Payments of other test runs on this database (whose add-ins are not installed here)
            // are put back afterwards.
            var others = Shop.Scope(host => host.QueryPayments().Where(i => i.MethodName != stale).ToList());
            Shop.Scope(host => host.SyncPayments());
            Shop.Scope(host =>
            {
                var payments = host.QueryPayments().ToList();
                Assert.DoesNotContain(payments, i => i.MethodName == stale);
                // A newly installed method is stored disabled.
                var test = payments.Single(i => i.MethodName == TestPaymentMethod.MethodName);
                Assert.Equal("Test payment", test.HeadLine);
                Assert.False(test.IsEnable);
                Assert.True(test.IsRedirect);
                Assert.IsType<TestPaymentMethod>(IPaymentAction.FindMethod(test));
                // Only the methods the sync removed are posted back; those still present after the
                // sync are skipped, so none is stored twice.
                foreach (var payment in others.Where(i => !payments.Any(p => p.MethodName == i.MethodName)))
                {
                    host.Post(payment);
                }
            });
        }

        [Fact]
        public void Shop_settings_are_saved_with_their_image_sizes()
        {
            var sizeName = Shop.Unique("size");
            Shop.Scope(host =>
            {
                var current = host.GetShopSettings();
                // What the other tests use (currency, culture, delivery days) stays as it is.
                var setting = Shop.New<IShopSetting>();
                setting.CurrencyISOCode = current.CurrencyISOCode;
                setting.ThreadCulture = current.ThreadCulture;
                setting.DefaultDeliveryDays = current.DefaultDeliveryDays;
                setting.PriceIndex = 1.25m;
                setting.SizeUnit = "MM";
                setting.WeightUnit = "G";
                setting.EnableStock = true;
                var images = Shop.New<IImageSettings>();
                // Thumbnail, Detail and List are copied from the current settings; only Cart and
                // the one custom size are new values.
                images.Thumbnail = current.ImageSettings.Thumbnail;
                images.Detail = current.ImageSettings.Detail;
                images.List = current.ImageSettings.List;
                // Size makes square sizes, so Cart is 64 by 64 and the custom size 80 by 80, which
                // the next scope reads back as a width and a height.
                images.Cart = Size("Cart", 64);
                images.CustomSizes = new List<IImageSize> { Size(sizeName, 80) };
                setting.ImageSettings = images;
                Shop.Save<IShopSettingRepository>(repo => repo.Put(setting));
            });

            Shop.Scope(host =>
            {
                var setting = host.GetShopSettings();
                Assert.Equal(64m, setting.ImageSettings.Cart.Width);
                Assert.Equal(80m, setting.ImageSettings.CustomSizes.Single(i => i.Name == sizeName).Height);
                Assert.Equal("Thumnail", setting.ImageSettings.Thumbnail.Name);
            });
        }

        /// <summary>
        /// Builds an image size with width and height both set to pixels.
        /// </summary>
        private static IImageSize Size(string name, decimal pixels)
        {
            var size = Shop.New<IImageSize>();
            size.Name = name;
            size.Width = pixels;
            size.Height = pixels;
            return size;
        }

        [Fact]
        public void A_support_ticket_gets_replies_and_is_closed()
        {
            var name = Shop.Customer();
            var ticketId = Shop.Scope(host =>
            {
                var customer = Shop.FindCustomer(host, name);
                var ticket = Shop.New<ISupportTicket>();
                ticket.Customer = customer;
                ticket.Subject = "Late parcel";
                ticket.Body = "Where is it?";
                ticket.Email = customer.MailAddress;
                ticket.CreateDate = DateTime.Now;
                var more = Shop.New<ISupportReply>();
                more.Body = "Ordered a week ago.";
                more.UserName = name;
                more.CreateDate = DateTime.Now;
                ticket.SupportReplies = new List<ISupportReply> { more };
                // The ticket is posted through the customer with its first reply attached, and
                // ticket.Id is read right after, so Post must assign it.
                customer.Post(ticket);
                return ticket.Id;
            });

            Shop.Scope(host =>
            {
                var ticket = host.QuerySupportTickets().Single(i => i.Id == ticketId);
                var reply = Shop.New<ISupportReply>();
                reply.Body = "On its way.";
                reply.UserName = "admin";
                reply.IsAdminReply = true;
                reply.CreateDate = DateTime.Now;
                ticket.SupportReplies.Add(reply);
                // The admin reply is saved with Put before Close is called on the same ticket
                // instance.
                Contexts.SupportTickets.EditorBehavior.Put(host, ticket);
                ticket.Close();
            });

            Shop.Scope(host =>
            {
                var ticket = Shop.FindCustomer(host, name).SupportTickets.Single();
                Assert.Equal(SupportStatus.Closed, ticket.Status);
                // Ordering by Id gives the replies in the order they were stored: the customer's
                // first, then the admin's.
                Assert.Equal(new[] { "Ordered a week ago.", "On its way." }, ticket.SupportReplies.OrderBy(i => i.Id).Select(i => i.Body));
                Contexts.SupportTickets.EditorBehavior.Delete(host, ticket);
                // The query runs in the same scope right after Delete, so the removal has to show
                // at once.
                Assert.False(host.QuerySupportTickets().Any(i => i.Id == ticketId));
            });
        }
    }
}
