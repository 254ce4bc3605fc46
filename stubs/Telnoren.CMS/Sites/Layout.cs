// Stands in for the CMS's layout model (Telnoren.CMS.Sites.Models.Layout): the template sits in
// Layouts/{Name}/template{FileExtension}, the setting beside it.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnoren.CMS.Sites.Models
{
    [DataContract]
    public class Layout
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string EngineName { get; set; }

        [DataMember]
        public virtual string FileExtension { get; set; }

        public virtual string Body { get; set; }

        public IEnumerable<string> RelativePaths
        {
            get { return new[] { "Layouts" }; }
        }

        public string TemplateFileName
        {
            get { return "template" + FileExtension; }
        }
    }
}
