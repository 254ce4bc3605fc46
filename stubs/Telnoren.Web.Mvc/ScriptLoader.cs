// Stands in for the maker's Telnoren.Web.Mvc.ScriptLoader: the script files of a folder as <script> tags.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace Telnoren.Web.Mvc
{
    /// <summary>
    /// Written into a page (e.g. &lt;%= ClientLoader.RegisterInstance() %&gt;) it renders one script tag
    /// per .js file of its folder, in name order.
    /// </summary>
    public class ScriptLoader : IHtmlString
    {
        private readonly string folder;

        private ScriptLoader(string folder)
        {
            this.folder = folder.TrimEnd('/', '\\');
        }

        /// <summary>
        /// A loader for <paramref name="folder"/>, an application path ("~/Scripts").
        /// </summary>
        public static ScriptLoader RegisterInstance(string folder)
        {
            return new ScriptLoader(folder);
        }

        /// <summary>
        /// The urls of the folder's scripts; none when the folder does not exist.
        /// </summary>
        private IEnumerable<string> Scripts
        {
            get
            {
                var physical = HostingEnvironment.MapPath(folder);
                if (!Directory.Exists(physical))
                    return new string[0];
                var baseUrl = VirtualPathUtility.ToAbsolute(folder + "/");
                return Directory.GetFiles(physical, "*.js")
                    .Select(Path.GetFileName)
                    .OrderBy(i => i, StringComparer.OrdinalIgnoreCase)
                    .Select(i => baseUrl + i)
                    .ToList();
            }
        }

        public string ToHtmlString()
        {
            var html = new StringBuilder();
            foreach (var url in Scripts)
                html.AppendFormat("<script type=\"text/javascript\" src=\"{0}\"></script>", HttpUtility.HtmlAttributeEncode(url)).AppendLine();
            return html.ToString();
        }

        public override string ToString()
        {
            return ToHtmlString();
        }
    }
}
