/*
 * Drives the running site through the Browser helper as a new customer: registering, logging off
 * and on, editing the profile and the password, keeping an address book and filing a support
 * ticket. Each test makes a fresh Browser and registers its own customer, so no account is shared
 * between tests. The Collection attribute places the class in the xUnit collection named
 * Site.Name, whose tests run one after another rather than in parallel.
 */
using System;
using Xunit;

namespace Telnoren.Web.Tests
{
    [Collection(Site.Name)]
    public class AccountTests
    {
        [Fact]
        public void A_new_customer_registers_and_logs_on_again_but_not_with_a_wrong_password()
        {
            var browser = new Browser();
            // Register returns the new user name; the logons below show its password is
            // "Secret.1".
            var name = browser.Register();
            Assert.Contains("Welcome, " + name, browser.Text);
            browser.Follow("Log off");
            Assert.DoesNotContain("Welcome", browser.Text);

            // An account page sends a guest to log on, and back there afterwards.
            browser.Get("/Account/Orderlist").Submit("/Status/LogOn", "UserName", name, "Password", "Secret.2");
            Assert.Contains("The user name or password provided is incorrect.", browser.Text);
            // Only the password is given on this second Submit.
            browser.Submit("/Status/LogOn", "Password", "Secret.1");
            // After a good logon the browser lands on the account page it first asked for.
            Assert.Equal("/Account/Orderlist", browser.Url.AbsolutePath);
            Assert.Contains("Welcome, " + name, browser.Text);

            // A return address off the site is not followed.
            browser.Get("/Status/LogOn").Submit("/Status/LogOn", "UserName", name, "Password", "Secret.1", "returnUrl", "http://127.0.0.1:1/elsewhere");
            // The browser ends at the site root instead of the off-site returnUrl.
            Assert.Equal(new Uri(Site.BaseUrl + "/"), browser.Url);
        }

        [Fact]
        public void The_profile_keeps_the_name_and_the_password_changes_only_when_confirmed_with_the_current_one()
        {
            var browser = new Browser();
            var name = browser.Register();
            browser.Get("/Account").Submit("/Account", "firstName", "Ann", "lastName", "Lee");
            // The greeting switches from the user name to the first and last name entered in the
            // profile.
            Assert.Contains("Welcome, Ann Lee", browser.Text);

            browser.Get("/Account/Password").Submit("/Account/Password", "oldPassword", "Secret.1", "newPassword", "Secret.2", "reNewPassword", "Secret.3");
            Assert.Contains("The new passwords do not match.", browser.Text);
            // The three tries are a mismatched repeat, a wrong current password and finally a
            // correct change; only the last one changes the password.
            browser.Submit("/Account/Password", "oldPassword", "Secret.9", "newPassword", "Secret.2", "reNewPassword", "Secret.2");
            Assert.Contains("The current password is incorrect.", browser.Text);
            browser.Submit("/Account/Password", "oldPassword", "Secret.1", "newPassword", "Secret.2", "reNewPassword", "Secret.2");
            Assert.Contains("Your password has been changed.", browser.Text);

            browser.Follow("Log off").LogOn(name, "Secret.1");
            // After the change the old password is refused and the new one is accepted.
            Assert.Contains("The user name or password provided is incorrect.", browser.Text);
            browser.LogOn(name, "Secret.2");
            Assert.Contains("Welcome, Ann Lee", browser.Text);
        }

        [Fact]
        public void The_address_book_adds_edits_and_deletes_addresses()
        {
            var browser = new Browser();
            browser.Register();
            browser.Get("/Account/Address").Submit("address", "FirstName", "Ann", "LastName", "Lee", "Address1", "1 Main St",
                "City", "Springfield", "Postcode", "12345", "Phone", "555");
            // The listed address shows "United States", though no country field was submitted.
            Assert.Contains("Ann Lee, 1 Main St , 12345 Springfield , United States, 555", browser.Text);

            // Only Address1 is changed; the rest of the line keeps the values first entered.
            browser.Follow("edit").Submit("address", "Address1", "2 Side St");
            Assert.Contains("Ann Lee, 2 Side St", browser.Text);
            Assert.DoesNotContain("1 Main St", browser.Text);
            browser.Follow("delete");
            Assert.Contains("No addresses yet.", browser.Text);
        }

        [Fact]
        public void A_support_ticket_is_filed_for_the_customer_and_takes_replies()
        {
            var browser = new Browser();
            browser.Register();
            browser.Get("/Account/SupportTicket").Submit("ticket", "Subject", "", "Body", "Hello");
            // An empty subject is refused with a message, while a valid ticket gets the bare text
            // "true" back as the whole page.
            Assert.Contains("Please enter subject", browser.Html);
            browser.Get("/Account/SupportTicket").Submit("ticket", "Subject", "Where is my teapot?", "Body", "Ordered last week.");
            Assert.Equal("true", browser.Html);

            // The ticket's detail address is kept so that it can be reloaded after the reply.
            var detail = browser.Get("/Account/SupportTicket").Follow("Where is my teapot?").Url.PathAndQuery;
            browser.Submit("reply", "Body", "Still waiting.");
            Assert.Equal("true", browser.Html);
            browser.Get(detail);
            Assert.Contains("Ordered last week.", browser.Text);
            Assert.Contains("Still waiting.", browser.Text);
        }
    }
}
