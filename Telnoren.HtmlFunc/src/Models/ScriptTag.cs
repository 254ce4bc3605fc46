/*
 * Holds one HtmlAgilityPack node behind the IScriptTag interface through a plain read-write
 * property.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Providers;

namespace Telnoren.HtmlFunc.Models
{
    /// <summary>
    /// Wraps one script element.
    /// </summary>
    public class ScriptTag : IScriptTag
    {
        private HtmlNode node;
        public HtmlNode Node
        {
            get
            {
                return this.node;
            }

            set
            {
                // Any value, null included, is stored unchecked and returned unchanged by the
                // getter.
                this.node = value;
            }
        }
    }
}
