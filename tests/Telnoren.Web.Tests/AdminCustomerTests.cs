using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    [Collection("AdminSite")]
    public class AdminCustomerTests
    {
        private readonly AdminSite site;
        private readonly AdminClient admin;

        public AdminCustomerTests(AdminSite site)
        {
            this.site = site;
            admin = site.LogOn();
        }

        public static string CreateCustomer(AdminClient admin, string userName, string password)
        {
            var answer = admin.Post("/commerce/customers/Create", "UserName", userName, "FirstName", "Ann", "LastName", "Lee",
                "MailAddress", userName + "@example.com", "Country.CountryCode", "US", "password", password);
            return Regex.Match(answer.Body, "\"id\":(\\d+)").Groups[1].Value;
        }

        [Fact]
        public void CustomerIsEditedWithAddressesAndPassword()
        {
            var userName = AdminSite.Unique("cust");
            var id = CreateCustomer(admin, userName, "First.Pass1");
            Assert.Equal("true", admin.Post("/commerce/customers/Edit", "Id", id, "UserName", userName, "FirstName", "Anna",
                "MailAddress", userName + "@example.com", "City", "Oslo", "Country.CountryCode", "US", "SavingPoint", "3", "StarLevel", "1").Body);
            var address = Regex.Match(admin.Post("/commerce/customers/AddAddress", "customerId", id, "FirstName", "Anna", "LastName", "Lee",
                "Address1", "Main St 1", "City", "Oslo", "Country.CountryCode", "US").Body, "\"id\":(\\d+)").Groups[1].Value;
            Assert.Contains("value=\"Main St 1\"", admin.Get("/commerce/customers/Edit/" + id).Body);
            Assert.Equal("true", admin.Post("/commerce/customers/RemoveAddress", "customerId", id, "Id", address).Body);

            Assert.Equal("true", admin.Post("/commerce/customers/ChangePassword/" + id, "newPassword", "Second.Pass1", "reNewPassword", "Second.Pass1").Body);
            Assert.Equal(302, new AdminClient(site.BaseUrl).Post("/Status/LogOn", "UserName", userName, "Password", "Second.Pass1").Status);
        }

        [Fact]
        public void CustomerIsRefusedInTheAdminAreaAndNameInUseIsRefused()
        {
            var userName = AdminSite.Unique("cust");
            CreateCustomer(admin, userName, "First.Pass1");
            Assert.Contains("has been registered", admin.Post("/commerce/customers/Create", "UserName", userName, "password", "x").Body);

            var customer = site.LogOn(userName, "First.Pass1");
            Assert.Equal(200, admin.Get("/commerce/orders").Status);
            var refused = customer.Get("/commerce/orders");
            Assert.Equal(302, refused.Status);
            Assert.Contains("/Status/LogOn", refused.Location);
        }
    }
}
