/*
 * Layout model that keeps Body in a plain backing field and, when no file extension has been set,
 * works one out from EngineName. The DataContract name and namespace make it serialize under the
 * same contract identity as the base Layout type.
 */
using Telnoren.CMS.Sites.Models;
using Telnoren.CMS.SiteConverter.Parser;
using System.Runtime.Serialization;

namespace Telnoren.CMS.SiteConverter.Models
{
    [DataContract(Name = "Layout", Namespace = "http://schemas.datacontract.org/2004/07/Telnoren.CMS.Sites.Models")]
    public class CmsLayout : Telnoren.CMS.Sites.Models.Layout
    {
        private string _body;
        private string _fileExtension;
        public override string Body
        {
            get
            {
                return _body;
            }
            set
            {
                _body = value;
            }
        }

        [DataMember(Order = 1)]
        public override string FileExtension
        {
            get
            {
                // A null or empty stored value starts the lookup, and the result is cached, so a
                // later EngineName change doesn't update it. An unknown engine name leaves the
                // stored value as it was, so the getter returns null or empty. For example,
                // EngineName "Razor" yields ".cshtml".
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
                            _fileExtension = ".aspx";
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
