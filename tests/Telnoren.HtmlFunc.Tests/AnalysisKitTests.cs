/*
 * Tests AnalysisKit.AnalysePage, which reads a page's HTML and its comment markers, written as an
 * opening <!--#Name ...--> and a closing <!--/#Name--> or as self-closing, into one result per
 * page. The first test checks that a sample page yields every kind of marker and tag with its
 * parameters and nesting. The second checks that InnerPage markers produce extra results that
 * inherit the outer page's positions and settings unless they override them. The theory checks
 * that malformed markers raise specific exceptions with file and line, and the last test that bad
 * markers are skipped when AnalysisSetting.ThrowAnalysisExceptions is off. That flag is static, so
 * the last test restores it in finally, and the assembly runs its tests one at a time so no other
 * test sees it switched off.
 */
using System;
using System.Linq;
using HtmlAgilityPack;
using Telnoren.HtmlFunc;
using Telnoren.HtmlFunc.Exceptions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telnoren.HtmlFunc.Tests
{
    public class AnalysisKitTests
    {
        /// <summary>
        /// One page holding each marker kind, plus plain tags, a plain comment and an unknown
        /// marker; the counts asserted in the first test are taken against it.
        /// </summary>
        private const string Page = @"<html><head><title>Acme</title><meta name=""description"" content=""home"">
<link rel=""stylesheet"" href=""css/site.css""><style>p{}</style><script src=""js/site.js""></script>
<!--#Layout Name=""main"" /--><!--#Title Value=""News"" /--><!--#Parent Name=""index"" /-->
<!--#HomePage Value=""false"" /--><!--#ShowMenu Value=""true"" /--><!--#MenuIndex Value=""2"" /-->
</head><body><img src=""images/logo.png""><a href=""index.html"">Home</a>
<!--#Menu Current=""active""--><ul><!--#Item--><li class=""x active""><!--#Link--><a href=""index.html""><!--#LinkText-->Home<!--/#LinkText--></a><!--/#Link--></li><!--/#Item--><li>News</li></ul><!--/#Menu-->
<!--#Position Name=""main""-->
 <!--#Html Order=""2""--><h1>Welcome</h1><!--/#Html-->
 <!--#HtmlBlock Name=""contact""--><p>Call</p><!--/#HtmlBlock-->
 <!--#View Name=""Sidebar""--><aside><!--#Label Key=""archive""-->Archive<!--/#Label--></aside><!--/#View-->
 <!--#List Folder=""News"" View=""NewsList"" PageSize=""5"" Top=""20"" OrderByDescending=""Date""--><ul><!--#Item--><li editable=""true""><!--#Link--><a href=""detail.html""><!--#Field Column=""Title"" ShowInGrid=""true""-->First<!--/#Field--></a><!--/#Link-->
  <!--#Field Column=""Photo"" Control=""file"" Order=""3""--><img src=""images/n.jpg""><!--/#Field--></li><!--/#Item--></ul><!--/#List-->
 <!--#Detail Folder=""News""--><h2><!--#Field Column=""Body"" Control=""Tinymce""-->Text<!--/#Field--></h2><!--/#Detail-->
<!--/#Position-->
<!--#Custom A=""1"" A=""2""--><p>raw</p><!--/#Custom--><!-- plain comment --><!--#Unknown-->
<p><!--#Label Key=""copyright""-->(c) Acme<!--/#Label--></p></body></html>";

        [Fact]
        public void AnalysePage_reads_every_kind_of_marker()
        {
            // The page has no InnerPage markers, so exactly one result is expected.
            var result = AnalysisKit.AnalysePage("news.html", Page, false).Single();

            Assert.Equal("main", result.Layout.Name);
            Assert.NotNull(result.Layout.Document);
            var setting = result.PageSetting;
            // The page name "news" is the file name without ".html", and the string values of
            // HomePage, ShowMenu and MenuIndex come back as false, true and the number 2.
            Assert.Equal(new object[] { "news", "News", "main", "index", false, true, 2 },
                new object[] { setting.Name, setting.Title, setting.Layout, setting.Parent, setting.HomePage, setting.ShowMenu, setting.MenuIndex });
            // MenuIndexFuncNode is the marker's own comment node.
            Assert.Contains("MenuIndex", ((HtmlCommentNode)setting.MenuIndexFuncNode).Comment);

            var position = result.Positions.Single();
            Assert.Equal("main", position.Name);
            // Five is the number of markers placed directly inside the Position: Html, HtmlBlock,
            // View, List and Detail.
            Assert.Equal(5, position.ChildCount);
            Assert.Equal(2, result.HtmlParts.Single().Order);
            Assert.Same(position, result.HtmlParts.Single().OwnerPosition);
            Assert.Equal("contact", result.HtmlBlocks.Single().BlockName);
            Assert.Equal("Sidebar", result.ViewParts.Single().ViewName);

            var list = result.Lists.Single();
            // OrderBy is null because the List gave only OrderByDescending; the editable attribute
            // belongs to the li, and the item holds one Link.
            Assert.Equal(new object[] { "News", "NewsList", 5, 20, null, "Date", "li", 1 },
                new object[] { list.FolderName, list.ViewName, list.PageSize, list.TakeTop, list.OrderBy, list.OrderByDescending, list.EditableAttribute.OwnerNode.Name, list.LinkItems.Count });
            Assert.Equal("li", list.ItemStartNode.NextSibling.Name);
            // Title has no Control parameter and gives an empty control type, while Photo's "file"
            // comes back as "File".
            Assert.Equal(new[] { "Title:", "Photo:File" }, list.DataItems.Select(o => o.ColumnName + ":" + o.ControlType));
            Assert.True(list.DataItems[0].ShowInGrid);
            Assert.Equal(3, list.DataItems[1].Order);
            var detail = result.Details.Single();
            Assert.Equal("Body", detail.DataItems.Single().ColumnName);
            Assert.Same(position, detail.OwnerPosition);

            var menu = result.Menus.Single();
            // The class attribute of the element after Item is read whole, both classes included.
            Assert.Equal("x active", menu.CurrentClassAttribute.Value);
            Assert.Equal("a", menu.LinkStartNode.NextSibling.Name);
            Assert.Equal("Home", menu.LinkTextStartNode.NextSibling.InnerText);
            // Labels are collected from the whole page in document order, one from inside the View
            // and one from the body.
            Assert.Equal(new[] { "archive", "copyright" }, result.Labels.Select(o => o.Key));
            // Both A parameters of the Custom marker are kept, even though they share a key.
            Assert.Equal(2, result.Customs.Single().NativeParameters.Count);

            Assert.Equal("Acme", result.TitleTag.Node.InnerText);
            Assert.Equal(new[] { "html", "head", "body" }, new[] { result.HtmlTag.Node.Name, result.HeadTag.Node.Name, result.BodyTag.Node.Name });
            Assert.Single(result.Metas);
            // The stylesheet link comes first, then the style block.
            Assert.Equal(new[] { true, false }, result.StyleTags.Select(o => o.IsLink));
            Assert.Single(result.ScriptTags);
            // The image of the Photo field and the link of the list item are left to their markers.
            Assert.Equal("images/logo.png", result.ImgTags.Single().Node.GetAttributeValue("src", ""));
            Assert.Equal("index.html", result.AnchorTags.Single().Node.GetAttributeValue("href", ""));
        }

        [Fact]
        public void AnalysePage_gives_each_inner_page_its_own_result()
        {
            var html = "<html><body><!--#ShowMenu Value=\"true\" /-->\n<!--#Position Name=\"a\"--><!--/#Position-->\n"
                + "<!--#InnerPage Name=\"about\"--><!--#Layout Name=\"main\" /--><!--#ShowMenu Value=\"false\" /--><!--#Position Name=\"b\"--><!--/#Position--><!--/#InnerPage-->\n"
                + "<!--#InnerPage Name=\"contact\"--><!--#Position Name=\"b\"--><!--/#Position--><!--/#InnerPage--></body></html>";

            var results = AnalysisKit.AnalysePage("index.html", html, false).ToList();

            // A position name may repeat in another inner page.
            Assert.Equal(new[] { "index:a:True", "about:a,b:False", "contact:a,b:True" },
                results.Select(o => o.PageSetting.Name + ":" + string.Join(",", o.Positions.Select(p => p.Name)) + ":" + o.PageSetting.ShowMenu));
            // Without a Layout marker each page is its own layout.
            Assert.Equal(new[] { "index", "main", "contact" }, results.Select(o => o.Layout.Name));
        }

        /// <summary>
        /// In order, the cases are: a Position never closed; one closed outside its parent element;
        /// a Position nested in Html; a close marker without an opening one; a non-numeric Order;
        /// HomePage written without the self-closing slash; a Field outside any List or Detail; a
        /// Position without Name; a Position name matching one from an inner page apart from letter
        /// case; and an unsupported control type.
        /// </summary>
        [Theory]
        [InlineData("<!--#Position Name=\"a\"--><p>x</p>", typeof(CloseMissingException), "Can not find the close token of <!--#Position Name=\"a\"-->")]
        [InlineData("<div><!--#Position Name=\"a\"--></div><!--/#Position-->", typeof(CloseMissingException), "close token")]
        [InlineData("<!--#Html--><!--#Position Name=\"a\"--><!--/#Position--><!--/#Html-->", typeof(FuncNestingErrorException), "Can not nest <!--#Position Name=\"a\"--> in <!--#Html-->")]
        [InlineData("<p>x</p><!--/#Html-->", typeof(FuncCommentNodeException), "Exception Description: \r")]
        [InlineData("<!--#Html Order=\"x\"--><!--/#Html-->", typeof(FuncCommentNodeException), "Exception Description: \r")]
        [InlineData("<!--#HomePage Value=\"true\"-->", typeof(FuncCommentNodeException), "Exception Description: \r")]
        [InlineData("<!--#Field Column=\"a\"--><!--/#Field-->", typeof(FuncCommentNodeException), "Exception Description: \r")]
        [InlineData("<!--#Position--><!--/#Position-->", typeof(ParameterEmptyException), "Can not find the parameter key \"Name\" in <!--#Position-->.")]
        [InlineData("<!--#InnerPage Name=\"x\"--><!--#Position Name=\"a\"--><!--/#Position--><!--/#InnerPage--><!--#Position Name=\"A\"--><!--/#Position-->", typeof(ParameterValueExistingException), "The parameter value \"A\"")]
        [InlineData("<!--#Detail Folder=\"f\"--><!--#Field Column=\"a\" Control=\"Color\"--><!--/#Field--><!--/#Detail-->", typeof(ControlNotSupportException), "Control type:Color is not support.")]
        public void A_bad_marker_raises_its_exception_with_file_and_line(string body, Type exceptionType, string description)
        {
            var ex = Assert.Throws(exceptionType, () => AnalysisKit.AnalysePage("bad.html", "<html>\n<body>\n" + body + "</body></html>", false).ToList());

            // The "\r" in each expected description stands for the platform line break, so the
            // same data matches on any system.
            Assert.Contains(description.Replace("\r", Environment.NewLine), ex.Message);
            if (ex is FuncCommentNodeException)
                Assert.StartsWith("Exception File: bad.html." + Environment.NewLine + "Exception Line: 3." + Environment.NewLine, ex.Message);
        }

        [Fact]
        public void With_ThrowAnalysisExceptions_off_a_bad_marker_is_skipped_and_the_rest_analysed()
        {
            // Traced: the first Position has no Name and is skipped, so its Html part has no
            // owner; the Menu nested in the HtmlBlock is dropped while the block stays; and
            // MenuIndex "x" is not a number, so it is read as null.
            var html = "<html><body><!--#Position--><!--#Html--><p>a</p><!--/#Html--><!--/#Position-->"
                + "<!--#Position Name=\"main\"--><!--#HtmlBlock Name=\"b\"--><!--#Menu--><!--/#Menu--><!--/#HtmlBlock--><!--/#Position-->"
                + "<!--#Label Key=\"k\"--><!--/#Label--><!--#MenuIndex Value=\"x\" /--></body></html>";
            AnalysisSetting.ThrowAnalysisExceptions = false;
            try
            {
                var result = AnalysisKit.AnalysePage("a.html", html, false).Single();

                Assert.Equal("main", result.Positions.Single().Name);
                Assert.Null(result.HtmlParts.Single().OwnerPosition);
                Assert.Equal("b", result.HtmlBlocks.Single().BlockName);
                Assert.Empty(result.Menus);
                Assert.Equal("k", result.Labels.Single().Key);
                Assert.Null(result.PageSetting.MenuIndex);
            }
            finally
            {
                // The static flag is switched back on even if an assertion fails, so later tests
                // still raise exceptions.
                AnalysisSetting.ThrowAnalysisExceptions = true;
            }
        }
    }
}
