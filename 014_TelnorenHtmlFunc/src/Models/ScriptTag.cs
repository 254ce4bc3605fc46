using HtmlAgilityPack;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    /// <summary>
    /// Wraps one script element.
    /// </summary>
    public class ScriptTag : IScriptTag
    {
        private HtmlNode nod;
        public HtmlNode Node
        {
            get
            {
                return this.nod;
            }

            set
            {
                this.nod = value;
            }
        }
    }
}
