/*
 * Describes a custom function region: its raw parameters as key/value pairs and the HTML nodes
 * where it starts and ends.
 */
using HtmlAgilityPack;
using Telnoren.HtmlFunc.Function;
using Telnoren.HtmlFunc.Providers;
using System.Collections.Generic;

namespace Telnoren.HtmlFunc.Models
{
    public class Custom : ICustom
    {
        /// <summary>
        /// A list of pairs rather than a dictionary, so repeated keys and their order are kept. It
        /// is null until assigned, since no constructor creates it.
        /// </summary>
        private IList<KeyValuePair<string, string>> nativeparameters;
        public IList<KeyValuePair<string, string>> NativeParameters
        {
            get
            {
                return this.nativeparameters;
            }

            set
            {
                this.nativeparameters = value;
            }
        }


        private HtmlNode startNode;
        public HtmlNode StartNode
        {
            get
            {
                return this.startNode;
            }

            set
            {
                this.startNode = value;
            }
        }

        private HtmlNode endNode;
        public HtmlNode EndNode
        {
            get
            {
                return this.endNode;
            }

            set
            {
                this.endNode = value;
            }
        }
    }
}
