// Stands in for the CMS's site setting (Telnoren.CMS.Sites.Models.Site), read from and written to
// a site package's setting.config.
using System.Runtime.Serialization;

namespace Telnoren.CMS.Sites.Models
{
    [DataContract]
    public class Site
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Theme { get; set; }

        [DataMember]
        public string Repository { get; set; }

        [DataMember]
        public string[] Domains { get; set; }
    }
}
