/*
 * Page subclass with no members of its own, serialized under the base Page contract name and
 * namespace.
 */
using Telnoren.CMS.Sites.Models;
using Telnoren.CMS.SiteConverter.Parser;
using System.Runtime.Serialization;

namespace Telnoren.CMS.SiteConverter.Models
{
    [DataContract(Name = "Page", Namespace = "http://schemas.datacontract.org/2004/07/Telnoren.CMS.Sites.Models")]
    public class CmsPage : Telnoren.CMS.Sites.Models.Page
    {
    }
}
