/*
 * Exercises the category admin. Categories are created under a parent, shown open in the menu of a
 * category path, moved, deleted and refused without a name. Create posts a category and looks its
 * id up by name on the list page. The outcomes of ChangeParent and Delete are read from the
 * messages on the next list page, not from the post's answer.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    [Collection(Site.Name)]
    public class AdminCategoryTests
    {
        private readonly Browser admin;

        public AdminCategoryTests()
        {
            admin = Browser.SignedIn();
        }

        /// <summary>
        /// An empty parentId posts an empty Parent.ID, which the tests use for a top-level
        /// category.
        /// </summary>
        private string Create(string name, string parentId)
        {
            Assert.Equal(302, (int)admin.Post("/commerce/products/categories/Create", "Id", "0", "Name", name, "Photo", "", "Parent.ID", parentId).Status);
            return admin.IdOf("/commerce/products/categories", name);
        }

        [Fact]
        public void CategoriesAreCreatedMovedAndDeletedWithTheirMessages()
        {
            var parent = Create(Catalog.Unique("cat"), "");
            var child = Create(Catalog.Unique("cat"), parent);

            // The menu opens the categories of the path, and no category whose id only contains them.
            var page = admin.Get("/commerce/products/categories/" + parent + "-" + child + "/products").Html;
            // The regex counts menu items with the current class that link to any category path of
            // digits and dashes; the parent-child path must give exactly two.
            Assert.Equal(2, Regex.Matches(page, "class='current Product' ><a href='/commerce/products/categories/[\\d-]+/products'").Count);

            // Moving the parent under its own child must be refused; the message only shows on the
            // list page loaded afterwards.
            admin.Post("/commerce/products/categories/ChangeParent", "Id", parent, "parentId", child);
            Assert.Contains("cannot be moved under itself", admin.Get("/commerce/products/categories").Html);
            admin.Post("/commerce/products/categories/Delete", "Id", child);
            Assert.Contains("Delete category successfully", admin.Get("/commerce/products/categories").Html);
        }

        [Fact]
        public void CategoryWithoutNameShowsTheFormAgain()
        {
            var parent = Create(Catalog.Unique("cat"), "");
            // No Name is posted, so the form must come back with an error message instead of a
            // redirect.
            var answer = admin.Post("/commerce/products/categories/Create", "Id", "0", "Photo", "", "Parent.ID", parent);
            Assert.Contains("class=\"ErrorMessage\"", answer.Html);
            // The returned form must keep the posted parent's radio button checked.
            Assert.Matches("name=\"Parent.ID\" value=\"" + parent + "\" checked", answer.Html);
        }
    }
}
