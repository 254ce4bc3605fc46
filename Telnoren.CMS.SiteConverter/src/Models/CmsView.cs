/*
 * View model that derives its file extension from EngineName when none is set, and serializes
 * under the base View contract name and namespace. It follows the same pattern as CmsLayout,
 * except that WebForm views map to ".ascx" where layouts map to ".aspx".
 */
using Telnoren.CMS.Sites.Models;
using Telnoren.CMS.SiteConverter.Parser;
using System.Runtime.Serialization;

namespace Telnoren.CMS.SiteConverter.Models
{
    [DataContract(Name = "View", Namespace = "http://schemas.datacontract.org/2004/07/Telnoren.CMS.Sites.Models")]
    public class CmsView : Telnoren.CMS.Sites.Models.View
    {
        private string _fileExtension;
        [DataMember(Order = 1)]
        public override string FileExtension
        {
            get
            {
                // The derived extension is cached on first read. Unknown engines leave the stored
                // value unchanged, so the getter returns null or empty.
                if (string.IsNullOrEmpty(_fileExtension))
                {
                    switch (this.EngineName)
                    {
                        case "NVelocity":
                            _fileExtension = ".vm";
                            break;
                        case "Razor":
                            _fileExtension = ".cshtml";
                            break;
                        case "WebForm":
                            _fileExtension = ".ascx";
                            break;
                    }
                }
                return _fileExtension;
            }
            set
            {
                _fileExtension = value;
            }
        }


    }
}
