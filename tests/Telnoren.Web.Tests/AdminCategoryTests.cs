using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    [Collection("AdminSite")]
    public class AdminCategoryTests
    {
        private readonly AdminClient admin;

        public AdminCategoryTests(AdminSite site)
        {
            admin = site.LogOn();
        }

        private string Create(string name, string parentId)
        {
            Assert.Equal(302, admin.Post("/commerce/products/categories/Create", "Id", "0", "Name", name, "Photo", "", "Parent.ID", parentId).Status);
            return Regex.Match(admin.Get("/commerce/products/categories").Body, "Edit/(\\d+)\">" + name).Groups[1].Value;
        }

        [Fact]
        public void CategoriesAreCreatedMovedAndDeletedWithTheirMessages()
        {
            var parent = Create(AdminSite.Unique("cat"), "");
            var child = Create(AdminSite.Unique("cat"), parent);

            // The menu opens the categories of the path, and no category whose id only contains them.
            var page = admin.Get("/commerce/products/categories/" + parent + "-" + child + "/products").Body;
            Assert.Equal(2, Regex.Matches(page, "class='current Product' ><a href='/commerce/products/categories/[\\d-]+/products'").Count);

            admin.Post("/commerce/products/categories/ChangeParent", "Id", parent, "parentId", child);
            Assert.Contains("cannot be moved under itself", admin.Get("/commerce/products/categories").Body);
            admin.Post("/commerce/products/categories/Delete", "Id", child);
            Assert.Contains("Delete category successfully", admin.Get("/commerce/products/categories").Body);
        }

        [Fact]
        public void CategoryWithoutNameShowsTheFormAgain()
        {
            var parent = Create(AdminSite.Unique("cat"), "");
            var answer = admin.Post("/commerce/products/categories/Create", "Id", "0", "Photo", "", "Parent.ID", parent);
            Assert.Contains("class=\"ErrorMessage\"", answer.Body);
            Assert.Matches("name=\"Parent.ID\" value=\"" + parent + "\" checked", answer.Body);
        }
    }
}
