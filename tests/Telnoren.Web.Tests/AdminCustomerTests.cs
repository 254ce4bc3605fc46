/*
 * Covers customer administration: create, edit, addresses, password change, duplicate user names
 * and keeping a customer out of the admin area. CreateCustomer is shared with the order, feedback
 * and service tests, which need a customer id and a user name that can sign in. Most actions
 * answer JSON or the bare text true. Ids are therefore pulled out of the answers with regular
 * expressions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    [Collection(Site.Name)]
    public class AdminCustomerTests
    {
        private readonly Browser admin;

        public AdminCustomerTests()
        {
            admin = Browser.SignedIn();
        }

        public static string CreateCustomer(Browser admin, string userName, string password)
        {
            var answer = admin.Post("/commerce/customers/Create", "UserName", userName, "FirstName", "Ann", "LastName", "Lee",
                "MailAddress", userName + "@example.com", "Country.CountryCode", "US", "password", password);
            // Returns the first number after "id": in the JSON answer, or the empty string when no
            // id appears, for example when creation is refused.
            return Regex.Match(answer.Html, "\"id\":(\\d+)").Groups[1].Value;
        }

        [Fact]
        public void CustomerIsEditedWithAddressesAndPassword()
        {
            var userName = Catalog.Unique("cust");
            var id = CreateCustomer(admin, userName, "First.Pass1");
            Assert.Equal("true", admin.Post("/commerce/customers/Edit", "Id", id, "UserName", userName, "FirstName", "Anna",
                "MailAddress", userName + "@example.com", "City", "Oslo", "Country.CountryCode", "US", "SavingPoint", "3", "StarLevel", "1").Html);
            // AddAddress answers JSON with the new address's id, read the same way as in
            // CreateCustomer.
            var address = Regex.Match(admin.Post("/commerce/customers/AddAddress", "customerId", id, "FirstName", "Anna", "LastName", "Lee",
                "Address1", "Main St 1", "City", "Oslo", "Country.CountryCode", "US").Html, "\"id\":(\\d+)").Groups[1].Value;
            Assert.Contains("value=\"Main St 1\"", admin.Get("/commerce/customers/Edit/" + id).Html);
            // The address forms of the customer's page post the address's own id.
            Assert.Equal("{\"id\":" + address + "}", admin.Submit("/commerce/customers/UpdateAddress", "City", "Bergen").Html);
            // The update form is read back from the edit page as name/value pairs, so it must now
            // hold the City set by the submit above.
            var form = admin.Get("/commerce/customers/Edit/" + id).Form("/commerce/customers/UpdateAddress");
            Assert.Contains(new KeyValuePair<string, string>("City", "Bergen"), form);
            // RemoveAddress gets every field of that form, flattened into alternating names and
            // values as Post takes them.
            Assert.Equal("true", admin.Post("/commerce/customers/RemoveAddress", form.SelectMany(i => new[] { i.Key, i.Value }).ToArray()).Html);
            Assert.DoesNotContain("Main St 1", admin.Get("/commerce/customers/Edit/" + id).Html);

            // Both password fields must match; the change is proved by a fresh browser logging on
            // with the new password and getting a redirect (302).
            Assert.Equal("true", admin.Post("/commerce/customers/ChangePassword/" + id, "newPassword", "Second.Pass1", "reNewPassword", "Second.Pass1").Html);
            Assert.Equal(302, (int)new Browser(false).Post("/Status/LogOn", "UserName", userName, "Password", "Second.Pass1").Status);
        }

        [Fact]
        public void CustomerIsRefusedInTheAdminAreaAndNameInUseIsRefused()
        {
            var userName = Catalog.Unique("cust");
            CreateCustomer(admin, userName, "First.Pass1");
            // A second create with the same user name must answer the already-registered message.
            Assert.Contains("has been registered", admin.Post("/commerce/customers/Create", "UserName", userName, "password", "x").Html);

            var customer = Browser.SignedIn(userName, "First.Pass1");
            // The admin may open the orders page, while the same page sends the signed-in customer
            // to the log-on page with a 302.
            Assert.Equal(200, (int)admin.Get("/commerce/orders").Status);
            var refused = customer.Get("/commerce/orders");
            Assert.Equal(302, (int)refused.Status);
            Assert.Contains("/Status/LogOn", refused.Location);
        }
    }
}
