// Stands in for the CMS's html block model (Telnoren.CMS.Sites.Models.HtmlBlock): HtmlBlocks/{Name}/Body.html.
using System.Collections.Generic;

namespace Telnoren.CMS.Sites.Models
{
    public class HtmlBlock
    {
        public string Name { get; set; }

        public string Body { get; set; }

        public IEnumerable<string> RelativePaths
        {
            get { return new[] { "HtmlBlocks" }; }
        }

        public string DataFileName
        {
            get { return "Body.html"; }
        }
    }
}
