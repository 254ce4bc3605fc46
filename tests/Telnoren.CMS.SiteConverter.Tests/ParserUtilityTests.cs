/*
 * Tests ParserUtility.ParseZip directly, without the form. ParseZip converts the sample zip, plus
 * any extra pages, into an in-memory output, and ReadZip turns that output into a map from entry
 * path to text. The facts check this map for each engine's templates and configs, the script and
 * style order, and the nested content repository. ReadZip is public so the form tests can read
 * their output with it. The assembly attribute makes the tests run one at a time, so the form
 * tests, which change static settings and the process's DISPLAY, never run alongside another test.
 */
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
        /// The entries of a zip; text without the byte order mark its writer adds, a zip inside as
        /// its entry names.
        /// </summary>
        public static Dictionary<string, string> ReadZip(byte[] bytes, Encoding encoding = null)
        {
            // Directory entries are left out, so the keys are file paths only, using the "/"
            // separators the zip stores; two entries with the same path would make ToDictionary
            // throw.
            using (var zip = ZipFile.Read(new MemoryStream(bytes)))
            {
                return zip.Entries.Where(o => !o.IsDirectory).ToDictionary(o => o.FileName, o =>
                {
                    // Each entry is extracted fully into memory, and ToArray returns every written
                    // byte whatever the stream's position.
                    var stream = new MemoryStream();
                    o.Extract(stream);
                    var text = (encoding ?? Encoding.UTF8).GetString(stream.ToArray());
                    // A .zip entry is read again as a zip and stored as its entry names, sorted
                    // and joined with "\n", which the site package test splits back apart. Any
                    // other entry is its decoded text with one leading U+FEFF removed, so a byte
                    // order mark does not upset exact comparisons.
                    return o.FileName.EndsWith(".zip") ? string.Join("\n", ReadZip(stream.ToArray()).Keys.OrderBy(k => k))
                        : text.IndexOf('\uFEFF') == 0 ? text.Substring(1) : text;
                });
            }
        }

        /// <summary>
        /// Converts SampleSite.Zip, with the extra (name, content) pages added under its site
        /// folder, and writes the output for the given engine into memory.
        /// </summary>
        private static Dictionary<string, string> ParseZip(ParserType type, params KeyValuePair<string, string>[] more)
        {
            var output = new MemoryStream();
            ParserUtility.ParseZip(SampleSite.Zip(more), output, Encoding.UTF8, type);
            return ReadZip(output.ToArray());
        }

        /// <summary>
        /// Each row gives an engine and its layout and view extensions (only WebForm differs, with
        /// .aspx layouts and .ascx views). It also gives the expected snippets of its position
        /// call, a list item from news.html and the rich text Body field of news-detail.html.
        /// </summary>
        [Theory]
        [InlineData(ParserType.Razor, ".cshtml", ".cshtml", "@Html.RenderPosition(\"main\")", "@foreach (var item in ViewBag.News) {<text><li data-uuid=\"@item[\"UUID\"]\"><a href=\"@Url.ContentUrl(\"news-detail\", item)\">@item[\"Title\"]</a>", "<div>@Html.Raw(ViewBag.News[\"Body\"])</div>")]
        [InlineData(ParserType.WebForm, ".aspx", ".ascx", "<%= Html.RenderPosition(\"main\") %>", "<% foreach (var item in ViewBag.News) { %><li data-uuid=\"<%= item[\"UUID\"] %>\"><a href=\"<%= Url.ContentUrl(\"news-detail\", item) %>\"><%= item[\"Title\"] %></a>", "<div><%= ViewBag.News[\"Body\"] %></div>")]
        [InlineData(ParserType.NVelocity, ".vm", ".vm", "$!Html.RenderPosition('main')", "#foreach($item in $ViewBag.News)<li data-uuid=\"$!item.UUID\"><a href=\"$!Url.ContentUrl('news-detail', $item)\">$!item.Title</a>", "<div>$!ViewBag.News.Body</div>")]
        public void ParseZip_writes_the_templates_of_the_engine(ParserType type, string layoutExtension, string viewExtension, string position, string listItem, string richText)
        {
            var entries = ParseZip(type);

            Assert.Contains(position, entries["Layouts/main/template" + layoutExtension]);
            // The engine name is the enum's ToString, so Razor gives
            // "<EngineName>Razor</EngineName>" next to ".cshtml".
            Assert.Contains("<EngineName>" + type + "</EngineName><FileExtension>" + layoutExtension + "</FileExtension>", entries["Layouts/main/setting.config"]);
            Assert.Contains(listItem, entries["Views/NewsList/template" + viewExtension]);
            // Rich text is written raw by every engine.
            Assert.Contains(richText, entries["Views/NewsDetail/template" + viewExtension]);
        }

        [Fact]
        public void ParseZip_writes_the_site_package()
        {
            var entries = ParseZip(ParserType.Razor);

            // The repository zip's name is not fixed, so it is found as the only .zip entry and
            // reused in both the expected list and the Repository setting.
            var repository = entries.Keys.Single(o => o.EndsWith(".zip"));
            // Comparing the full sorted list also proves what is absent: the html pages and
            // css2/print.css are not written. It also checks that фасад.png keeps its non-ASCII
            // name under the theme.
            Assert.Equal(new[] { "HtmlBlocks/contact/Body.html", "Layouts/main/setting.config", "Layouts/main/template.cshtml",
                "Pages/index/news/news-detail/setting.config", "Pages/index/news/setting.config", "Pages/index/setting.config",
                "Scripts/Order.txt", "Scripts/jquery.js", "Scripts/site.js", "Themes/Default/Order.txt", "Themes/Default/css/news.css",
                "Themes/Default/css/site.css", "Themes/Default/images/logo.png", "Themes/Default/images/news1.jpg", "Themes/Default/images/фасад.png",
                "Views/NewsDetail/setting.config", "Views/NewsDetail/template.cshtml", "Views/NewsList/setting.config",
                "Views/NewsList/template.cshtml", "Views/Sidebar/setting.config", "Views/Sidebar/template.cshtml",
                repository, "preview.png", "setting.config" }.OrderBy(o => o), entries.Keys.OrderBy(o => o));
            Assert.Contains("<Repository>" + Path.GetFileNameWithoutExtension(repository) + "</Repository>", entries["setting.config"]);
            Assert.Contains("<Domains i:nil=\"true\"", entries["setting.config"]);

            // The layout holds no marker and not the byte order mark of its page; an html part
            // outside a position stays in it as template.
            var layout = entries["Layouts/main/template.cshtml"];
            // The logo's relative src images/logo.png becomes a ResourceUrl call on its theme
            // path.
            Assert.Contains("<img src=\"@Url.ResourceUrl(\"Themes/Default/images/logo.png\")\">", layout);
            Assert.DoesNotContain("<!--", layout);
            Assert.DoesNotContain('\uFEFF', layout);
            // Only the marked Item is kept as the list's template, and the unmarked second li is
            // dropped.
            Assert.DoesNotContain("Second story", entries["Views/NewsList/template.cshtml"]);
            // The List marker's PageSize="5" and OrderByDescending="Date" become page size 5 with
            // a descending sort on Date.
            Assert.Contains("<PageSize>5</PageSize><SortDescending>true</SortDescending><SortField>Date</SortField><TakeOperation>List</TakeOperation>", entries["Views/NewsList/setting.config"]);

            // Pages: the html part and the block in their position, counted in order inside its
            // element, parents, menu, and no title carried over from the page before.
            var index = entries["Pages/index/setting.config"];
            Assert.Contains("<IsDefault>true</IsDefault>", index);
            // Inside index.html's div the Html part comes first (Order 0) and the contact block
            // second (Order 1). The Html is stored XML-escaped, with its image path made absolute
            // under the theme.
            Assert.Contains("<Order>1</Order><BlockName>contact</BlockName>", index);
            Assert.Contains("<Order>0</Order><Html>&lt;h1&gt;Welcome&lt;/h1&gt;&lt;img src=\"/Themes/Default/images/news1.jpg\"&gt;</Html>", index);
            Assert.Contains("<Title>News</Title>", entries["Pages/index/news/setting.config"]);
            var detail = entries["Pages/index/news/news-detail/setting.config"];
            // news-detail.html fills the title slot with nothing, so its Title must be nil rather
            // than "News" carried over from the page converted before it. Its ShowMenu marker
            // becomes ShowInMenu false.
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
            // Five content items are expected, each with its own copy of the photo under ~files.
            Assert.Equal(5, files.Count(o => o.StartsWith("Folders/News/Contents/")));
            Assert.Equal(5, files.Count(o => o.StartsWith("Folders/News/~files/") && o.EndsWith("/news1.jpg")));
        }

        [Fact]
        public void ParseZip_keeps_a_page_whose_parent_is_not_in_the_zip_at_the_top()
        {
            // about.html names a parent, "company", that no sample page has.
            var entries = ParseZip(ParserType.Razor, new KeyValuePair<string, string>("about.html", "<html><body><!--#Layout Name=\"main\" /--><!--#Parent Name=\"company\" /--></body></html>"));

            Assert.Contains("<ParentName i:nil=\"true\"/>", entries["Pages/about/setting.config"]);
        }
    }
}
