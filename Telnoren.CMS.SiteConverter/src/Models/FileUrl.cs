/*
 * Holds a single HtmlAgilityPack node in a settable property, with no other state.
 */
using HtmlAgilityPack;
using System.Web;
using System.Xml.Serialization;

namespace Telnoren.CMS.SiteConverter.Models
{
    public class FileUrl
    {

        public HtmlNode Node
        {
            get;
            set;
        }
    }
}
