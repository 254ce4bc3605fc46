using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using Telnoren.CMS.SiteConverter.Parser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telnoren.CMS.SiteConverter.Tests
{
    public class ParserUtilityTests
    {
        /// <summary>
        /// The entries of a zip; text without its byte order mark, a zip inside as its entry
        /// names.
        /// </summary>
        public static Dictionary<string, string> ReadZip(byte[] bytes, Encoding encoding = null)
        {
            using (var zip = ZipFile.Read(new MemoryStream(bytes)))
            {
                return zip.Entries.Where(o => !o.IsDirectory).ToDictionary(o => o.FileName, o =>
                {
                    var stream = new MemoryStream();
                    o.Extract(stream);
                    return o.FileName.EndsWith(".zip") ? string.Join("\n", ReadZip(stream.ToArray()).Keys.OrderBy(k => k))
                        : (encoding ?? Encoding.UTF8).GetString(stream.ToArray()).TrimStart('\uFEFF');
                });
            }
        }

        [Theory]
        [InlineData(ParserType.Razor, ".cshtml", ".cshtml", "@Html.RenderPosition(\"main\")", "@foreach (var item in ViewBag.News) {<text><li data-uuid=\"@item[\"UUID\"]\"><a href=\"@Url.ContentUrl(\"news-detail\", item)\">@item[\"Title\"]</a>")]
        [InlineData(ParserType.WebForm, ".aspx", ".ascx", "<%= Html.RenderPosition(\"main\") %>", "<% foreach (var item in ViewBag.News) { %><li data-uuid=\"<%= item[\"UUID\"] %>\"><a href=\"<%= Url.ContentUrl(\"news-detail\", item) %>\"><%= item[\"Title\"] %></a>")]
        [InlineData(ParserType.NVelocity, ".vm", ".vm", "$!Html.RenderPosition('main')", "#foreach($item in $ViewBag.News)<li data-uuid=\"$!item.UUID\"><a href=\"$!Url.ContentUrl('news-detail', $item)\">$!item.Title</a>")]
        public void ParseZip_writes_the_site_package_of_the_engine(ParserType type, string layoutExtension, string viewExtension, string position, string listItem)
        {
            var output = new MemoryStream();

            ParserUtility.ParseZip(SampleSite.Zip(), output, Encoding.UTF8, type);

            var entries = ReadZip(output.ToArray());
            var repository = entries.Keys.Single(o => o.EndsWith(".zip"));
            Assert.Equal(new[] { "HtmlBlocks/contact/Body.html", "Layouts/main/setting.config", "Layouts/main/template" + layoutExtension,
                "Pages/index/news/news-detail/setting.config", "Pages/index/news/setting.config", "Pages/index/setting.config",
                "Scripts/Order.txt", "Scripts/jquery.js", "Scripts/site.js", "Themes/Default/Order.txt", "Themes/Default/css/news.css",
                "Themes/Default/css/site.css", "Themes/Default/images/logo.png", "Themes/Default/images/news1.jpg",
                "Views/NewsDetail/setting.config", "Views/NewsDetail/template" + viewExtension, "Views/NewsList/setting.config",
                "Views/NewsList/template" + viewExtension, "Views/Sidebar/setting.config", "Views/Sidebar/template" + viewExtension,
                repository, "preview.png", "setting.config" }.OrderBy(o => o), entries.Keys.OrderBy(o => o));
            Assert.Contains("<Repository>" + Path.GetFileNameWithoutExtension(repository) + "</Repository>", entries["setting.config"]);
            Assert.Contains("<Domains i:nil=\"true\"", entries["setting.config"]);

            var layout = entries["Layouts/main/template" + layoutExtension];
            Assert.Contains(position, layout);
            Assert.DoesNotContain("<!--", layout);
            Assert.Contains("<EngineName>" + type + "</EngineName><FileExtension>" + layoutExtension + "</FileExtension>", entries["Layouts/main/setting.config"]);
            Assert.Contains(listItem, entries["Views/NewsList/template" + viewExtension]);
            Assert.DoesNotContain("Second story", entries["Views/NewsList/template" + viewExtension]);
            Assert.Contains("<PageSize>5</PageSize><SortDescending>true</SortDescending><SortField>Date</SortField><TakeOperation>List</TakeOperation>", entries["Views/NewsList/setting.config"]);

            // Pages: the html part and the block in their position, parents, menu, and no title
            // carried over from the page before.
            var index = entries["Pages/index/setting.config"];
            Assert.Contains("<IsDefault>true</IsDefault>", index);
            Assert.Contains("<Order>1</Order><BlockName>contact</BlockName>", index);
            Assert.Contains("<Order>0</Order><Html>&lt;h1&gt;Welcome&lt;/h1&gt;&lt;img src=\"/Themes/Default/images/news1.jpg\"&gt;</Html>", index);
            Assert.Contains("<Title>News</Title>", entries["Pages/index/news/setting.config"]);
            var detail = entries["Pages/index/news/news-detail/setting.config"];
            Assert.Contains("<ParentName>news</ParentName><ShowInMenu>false</ShowInMenu><Title i:nil=\"true\"/>", detail);
            Assert.Equal("<p>Call 555-0100</p>", entries["HtmlBlocks/contact/Body.html"]);

            // Load order across pages: index.html has only site.js, news.html puts jquery.js first.
            Assert.Equal("jquery.js\r\nsite.js", entries["Scripts/Order.txt"].Replace(System.Environment.NewLine, "\r\n"));
            Assert.Equal("site.css\r\nnews.css", entries["Themes/Default/Order.txt"].Replace(System.Environment.NewLine, "\r\n"));

            // The repository: the schema and folder of the list and the detail, five sample items
            // with the photo uploaded.
            var files = entries[repository].Split('\n');
            Assert.Contains("Schemas/News/setting.config", files);
            Assert.Contains("Folders/News/setting.config", files);
            Assert.Equal(5, files.Count(o => o.StartsWith("Folders/News/Contents/")));
            Assert.Equal(5, files.Count(o => o.StartsWith("Folders/News/~files/") && o.EndsWith("/news1.jpg")));
        }
    }
}
