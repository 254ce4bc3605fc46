/*
 * Drives the brand admin pages as a signed-in administrator. One test creates a brand, finds its
 * id by name, edits it, reads the change back, deletes it and expects its page to be gone. The
 * other expects a second brand with a name already in use to be refused. xUnit builds a new
 * instance for each fact, so each test gets its own browser, and the shared Site collection keeps
 * these classes from running in parallel.
 */
using Xunit;

namespace Telnoren.Web.Tests
{
    [Collection(Site.Name)]
    public class AdminBrandTests
    {
        private readonly Browser admin;

        public AdminBrandTests()
        {
            admin = Browser.SignedIn();
        }

        [Fact]
        public void BrandIsCreatedEditedAndDeleted()
        {
            var name = Catalog.Unique("brand");
            // A successful create answers a redirect (302), not the brand's id, so the id is
            // looked up afterwards on the list page by the brand's name.
            Assert.Equal(302, (int)admin.Post("/commerce/products/brands/Create", "Name", name, "Description", "d", "Logo", "").Status);
            var id = admin.IdOf("/commerce/products/brands", name);

            // A brand without a logo posts an empty Logo.
            Assert.Equal(302, (int)admin.Post("/commerce/products/brands/Edit/" + id, "Id", id, "Name", name + "x", "Description", "", "Logo", "").Status);
            Assert.Contains("value=\"" + name + "x\"", admin.Get("/commerce/products/brands/Edit/" + id).Html);
            // Delete answers the bare text true rather than a redirect, and the edit page of that
            // id must then answer 404.
            Assert.Equal("true", admin.Post("/commerce/products/brands/Delete", "Id", id).Html);
            Assert.Equal(404, (int)admin.Get("/commerce/products/brands/Edit/" + id).Status);
        }

        [Fact]
        public void BrandNameInUseIsRefused()
        {
            var name = Catalog.Unique("brand");
            // The first create's answer is not checked; only the second post, with the same name,
            // must bring the form back with the duplicate message.
            admin.Post("/commerce/products/brands/Create", "Name", name, "Logo", "");
            Assert.Contains("already exists", admin.Post("/commerce/products/brands/Create", "Name", name, "Logo", "").Html);
        }
    }
}
