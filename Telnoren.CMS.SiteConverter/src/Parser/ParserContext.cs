using System.Collections.Generic;
using System.Text.RegularExpressions;
using Telnoren.CMS.SiteConverter.Providers;

namespace Telnoren.CMS.SiteConverter.Parser
{
    /// <summary>
    /// State shared by the parsers of one run: the items set by ParserUtility and the result of
    /// the page being parsed.
    /// </summary>
    public class ParserContext
    {
        private readonly List<string> codes = new List<string>();

        public ParserContext()
        {
            Items = new Dictionary<string, object>();
        }

        public IDictionary<string, object> Items { get; private set; }

        public IParseResult Result { get; set; }

        /// <summary>
        /// Engine code goes into the document as a token, so that the html writer leaves it as it
        /// is; Render puts the code in place of the tokens.
        /// </summary>
        internal string AddCode(string code)
        {
            codes.Add(code);
            return "\uE000" + (codes.Count - 1) + "\uE001";
        }

        internal string Render(string html)
        {
            return Regex.Replace(html, "\uE000(\\d+)\uE001", o => codes[int.Parse(o.Groups[1].Value)]);
        }
    }
}
