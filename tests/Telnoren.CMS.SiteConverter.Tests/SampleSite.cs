/*
 * Builds the marked-up sample site that both converter test classes parse. It has three html pages
 * sharing one head and foot, with comment markers wrapped around plain html, plus the stylesheets,
 * scripts and images they reference. Write puts the files in a folder for folder input, Zip packs
 * them under "site/" for zip input, and TempDirectory gives each call its own folder. A test that
 * needs extra pages passes them to Zip instead of changing Files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;

namespace Telnoren.CMS.SiteConverter.Tests
{
    /// <summary>
    /// A small marked-up site of three pages, written to a folder.
    /// </summary>
    public static class SampleSite
    {
        /// <summary>
        /// The format slots are {0} for the title element, {1} for an extra stylesheet after
        /// site.css, {2} for an extra script before site.js, and {3} for the page's setting
        /// markers. Every page therefore links site.css and site.js, has the logo as a loose Html
        /// part outside any position, and has the same menu.
        /// </summary>
        private const string Head = @"<html><head>{0}<meta name=""description"" content=""Acme site"">
<link rel=""stylesheet"" href=""css/site.css"">{1}{2}<script src=""js/site.js""></script>
{3}
</head><body><!--#Html--><img src=""images/logo.png""><!--/#Html-->
<!--#Menu Current=""active""--><ul>
 <!--#Item--><li class=""active""><!--#Link--><a href=""index.html""><!--#LinkText-->Home<!--/#LinkText--></a><!--/#Link--></li><!--/#Item-->
 <li><a href=""news.html"">News</a></li></ul><!--/#Menu-->
";
        private const string Foot = @"<p><!--#Label Key=""copyright""-->&copy; Acme<!--/#Label--> <a href=""mailto:info@acme.test"">info@acme.test</a></p></body></html>";

        /// <summary>
        /// index.html is the home page, with an Html part and an HtmlBlock in its position.
        /// news.html has a paged List of the News folder with one marked Item, and news-detail.html
        /// has a Detail of that folder, an empty title and a Sidebar View. Among the assets,
        /// css2/print.css sits outside css and one image has a non-ASCII name.
        /// </summary>
        public static readonly Dictionary<string, string> Files = new Dictionary<string, string>()
        {
            { "index.html", string.Format(Head, "<title>Acme</title>", "", "", @"<!--#Layout Name=""main"" /--><!--#HomePage Value=""true"" /--><!--#MenuIndex Value=""1"" /-->") + @"
<!--#Position Name=""main""--><div>
 <!--#Html--><h1>Welcome</h1><img src=""images/news1.jpg""><!--/#Html-->
 <!--#HtmlBlock Name=""contact""--><p>Call 555-0100</p><!--/#HtmlBlock-->
</div><!--/#Position-->
" + Foot },
            { "news.html", string.Format(Head, "<title>News</title>", @"<link rel=""stylesheet"" href=""css/news.css"">", @"<script src=""js/jquery.js""></script>", @"<!--#Layout Name=""main"" /--><!--#Parent Name=""index"" /--><!--#MenuIndex Value=""2"" /-->") + @"
<!--#Position Name=""main""-->
 <!--#List Folder=""News"" View=""NewsList"" PageSize=""5"" OrderByDescending=""Date""--><ul>
  <!--#Item--><li editable=""true""><!--#Link--><a href=""news-detail.html""><!--#Field Column=""Title""-->First story<!--/#Field--></a><!--/#Link-->
   <!--#Field Column=""Date"" Control=""Date""-->2024-01-02<!--/#Field-->
   <!--#Field Column=""Photo"" Control=""File""--><img src=""images/news1.jpg""><!--/#Field--></li><!--/#Item-->
  <li>Second story</li></ul><!--/#List-->
<!--/#Position-->
" + Foot },
            { "news-detail.html", string.Format(Head, "", "", @"<script src=""js/jquery.js""></script>", @"<!--#Layout Name=""main"" /--><!--#Parent Name=""news"" /--><!--#ShowMenu Value=""false"" /-->") + @"
<!--#Position Name=""main""-->
 <!--#Detail Folder=""News"" View=""NewsDetail""-->
  <h1><!--#Field Column=""Title""-->First story<!--/#Field--></h1>
  <div><!--#Field Column=""Body"" Control=""Tinymce""--><p>Text</p><!--/#Field--></div>
 <!--/#Detail-->
 <!--#View Name=""Sidebar""--><aside><!--#Label Key=""archive""-->Archive<!--/#Label--></aside><!--/#View-->
<!--/#Position-->
" + Foot },
            { "css/site.css", "body { background: url(../images/logo.png); }" },
            { "css/news.css", "ul { margin: 0; }" },
            { "css2/print.css", "body { color: black; }" },
            { "js/jquery.js", "var jQuery = {};" },
            { "js/site.js", "jQuery.site = 1;" },
            { "images/logo.png", "logo" },
            { "images/news1.jpg", "news1" },
            { "images/фасад.png", "фасад" },
            { "preview.png", "preview" }
        };

        /// <summary>
        /// Each file's subfolder (css, css2, js or images) is created before its text is written in
        /// the given encoding. The directory is returned so the call can be nested inside another
        /// call.
        /// </summary>
        public static string Write(string directory, Encoding encoding)
        {
            foreach (var file in Files)
            {
                var path = Path.Combine(directory, file.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file.Value, encoding);
            }
            return directory;
        }

        /// <summary>
        /// The site in a zip, its files in the order above under the folder "site".
        /// </summary>
        public static MemoryStream Zip(params KeyValuePair<string, string>[] more)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipFile(Encoding.UTF8))
            {
                // The Files entries come first and the extras after them, with names and contents
                // UTF-8 encoded.
                foreach (var file in Files.Concat(more))
                    zip.AddEntry("site/" + file.Key, file.Value, Encoding.UTF8);
                zip.Save(stream);
            }
            // The stream is rewound so a reader starts at the first byte of the zip.
            stream.Position = 0;
            return stream;
        }

        public static string TempDirectory()
        {
            // A new GUID on each call keeps different tests' folders apart.
            var directory = Path.Combine(Path.GetTempPath(), "siteconverter-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            // The folder and everything written into it are deleted recursively when the AppDomain
            // unloads.
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(directory, true);
            return directory;
        }
    }
}
