/*
 * Tests support tickets and image upload in the admin. A customer opens a ticket from the
 * storefront account. The admin finds it by subject, closes it, replies to it and deletes it,
 * after which its page and both actions refuse that id. The image test posts the same PNG as a
 * multipart form, first from a browser built with false and then as the administrator. It then
 * checks the saved files under the web project below Site.Root.
 */
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// Support tickets and images.
    /// </summary>
    [Collection(Site.Name)]
    public class AdminServiceTests
    {
        private readonly Browser admin;

        public AdminServiceTests()
        {
            admin = Browser.SignedIn();
        }

        [Fact]
        public void SupportTicketIsAnsweredClosedAndDeleted()
        {
            var userName = Catalog.Unique("cust");
            var customer = AdminCustomerTests.CreateCustomer(admin, userName, "First.Pass1");
            var subject = Catalog.Unique("help");
            Browser.SignedIn(userName, "First.Pass1").Post("/Account/SupportTicket", "Subject", subject, "Email", userName + "@example.com",
                "Body", "Where is it?", "Customer.Id", customer);
            // The ticket's edit link is found by its subject text on the list page; the id is the
            // link's last path segment.
            var edit = Regex.Match(admin.Get("/commerce/services/supports").Html, "href=\"([^\"]*)\">" + subject).Groups[1].Value;
            var id = edit.Substring(edit.LastIndexOf('/') + 1);

            // Status 2 must show as Closed on the edit page, checked below.
            Assert.Equal("true", admin.Post("/commerce/services/supports/ChangeStatus/" + id, "status", "2").Html);
            // The ticket id goes in the query string, while the reply's own fields are form
            // fields.
            Assert.Equal("true", admin.Post("/commerce/services/supports/AddReply?supportId=" + id, "Subject", "Re", "Email", "shop@example.com", "Body", "Sent today").Html);
            var page = admin.Get(edit).Html;
            Assert.Contains("<option selected=\"selected\" value=\"2\">Closed", page);
            Assert.Contains("Sent today", page);
            Assert.Equal("true", admin.Post("/commerce/services/supports/Delete", "Id", id).Html);
            Assert.DoesNotContain(subject, admin.Get("/commerce/services/supports").Html);

            // The deleted ticket's page and actions are refused.
            Assert.Equal(404, (int)admin.Get(edit).Status);
            Assert.Contains("The support ticket cannot be found.", admin.Post("/commerce/services/supports/ChangeStatus/" + id, "status", "1").Html);
            Assert.Contains("The support ticket cannot be found.", admin.Post("/commerce/services/supports/AddReply?supportId=" + id, "Subject", "Re", "Email", "shop@example.com", "Body", "Again").Html);
        }

        [Fact]
        public void ImageIsSavedInEachSizeFolderOnlyForAnAdministrator()
        {
            var name = Catalog.Unique("img");
            // A 1x1 PNG.
            var png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");
            // Each call builds a new multipart body, so each post sends its own content, with the
            // image under Filedata and the name under Name.
            System.Func<HttpContent> form = () => new MultipartFormDataContent { { new ByteArrayContent(png), "Filedata", "a.png" }, { new StringContent(name), "Name" } };

            // The browser built with false must be redirected instead of getting the upload's
            // answer.
            Assert.Equal(302, (int)new Browser(false).Post("/commerce/Image/Upload?folder=brand&isOverwrite=false", form()).Status);
            var answer = admin.Post("/commerce/Image/Upload?folder=brand&isOverwrite=false", form()).Html;
            // The JSON answer's ThumbnailPath holds the thumbnail's url.
            var thumbnail = Regex.Match(answer, "\"ThumbnailPath\":\"([^\"]*)\"").Groups[1].Value;
            // Splitting /images/brand/size/name.png on slashes gives an empty first part, so index
            // 3 is the size folder; the file keeps the posted Name with a .png extension.
            Assert.EndsWith("/images/brand/" + thumbnail.Split('/')[3] + "/" + name + ".png", thumbnail);
            // The full-size image lies directly in the brand folder of the web project.
            Assert.True(File.Exists(Path.Combine(Site.Root, "Telnoren.Web", "images", "brand", name + ".png")));
            // The thumbnail url maps onto a file below the web project once its slashes become the
            // platform's separator.
            Assert.True(File.Exists(Path.Combine(Site.Root, "Telnoren.Web" + thumbnail.Replace('/', Path.DirectorySeparatorChar))));

            // A file named otherwise is stored under its image format's extension.
            var named = admin.Post("/commerce/Image/Upload?folder=brand&isOverwrite=false",
                new MultipartFormDataContent { { new ByteArrayContent(png), "Filedata", "a.txt" }, { new StringContent(name + "-txt"), "Name" } }).Html;
            Assert.Contains("/" + name + "-txt.png\"", named);
        }
    }
}
