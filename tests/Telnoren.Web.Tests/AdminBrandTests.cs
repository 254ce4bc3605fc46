using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    [Collection("AdminSite")]
    public class AdminBrandTests
    {
        private readonly AdminClient admin;

        public AdminBrandTests(AdminSite site)
        {
            admin = site.LogOn();
        }

        [Fact]
        public void BrandIsCreatedEditedAndDeleted()
        {
            var name = AdminSite.Unique("brand");
            Assert.Equal(302, admin.Post("/commerce/products/brands/Create", "Name", name, "Description", "d", "Logo", "").Status);
            var id = Regex.Match(admin.Get("/commerce/products/brands").Body, "Edit/(\\d+)\">" + name).Groups[1].Value;

            Assert.Equal(302, admin.Post("/commerce/products/brands/Edit/" + id, "Id", id, "Name", name + "x", "Description", "", "Logo", "a.png").Status);
            Assert.Contains("value=\"" + name + "x\"", admin.Get("/commerce/products/brands/Edit/" + id).Body);
            Assert.Equal("true", admin.Post("/commerce/products/brands/Delete", "Id", id).Body);
            Assert.Equal(404, admin.Get("/commerce/products/brands/Edit/" + id).Status);
        }

        [Fact]
        public void BrandNameInUseIsRefused()
        {
            var name = AdminSite.Unique("brand");
            admin.Post("/commerce/products/brands/Create", "Name", name, "Logo", "");
            Assert.Contains("already exists", admin.Post("/commerce/products/brands/Create", "Name", name, "Logo", "").Body);
        }
    }
}
