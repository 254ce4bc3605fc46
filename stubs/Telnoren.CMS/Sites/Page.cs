// Stands in for the CMS's page model (Telnoren.CMS.Sites.Models.Page): Pages/{parents}/{Name}/setting.config.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Telnoren.CMS.Sites.Models
{
    [DataContract]
    public class Page
    {
        public Page()
        {
            Metas = new Dictionary<string, string>();
            PagePositions = new List<PagePosition>();
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Title { get; set; }

        /// <summary>
        /// The name of the layout.
        /// </summary>
        [DataMember]
        public string Layout { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool ShowInMenu { get; set; }

        [DataMember]
        public int MenuOrder { get; set; }

        [DataMember]
        public Dictionary<string, string> Metas { get; set; }

        [DataMember]
        public List<PagePosition> PagePositions { get; set; }

        /// <summary>
        /// Saved by name only.
        /// </summary>
        public Page Parent { get; set; }

        [DataMember]
        public string ParentName
        {
            get { return Parent == null ? null : Parent.Name; }
            private set { }
        }

        /// <summary>
        /// "Pages", then the names of the parents from the top down.
        /// </summary>
        public IEnumerable<string> RelativePaths
        {
            get
            {
                var parents = new List<string>();
                for (var parent = Parent; parent != null; parent = parent.Parent)
                    parents.Insert(0, parent.Name);
                return new[] { "Pages" }.Concat(parents);
            }
        }
    }

    /// <summary>
    /// What a page puts in one position of its layout.
    /// </summary>
    [DataContract]
    [KnownType(typeof(HtmlPosition))]
    [KnownType(typeof(HtmlBlockPosition))]
    [KnownType(typeof(ViewPosition))]
    public class PagePosition
    {
        [DataMember]
        public string LayoutPositionId { get; set; }

        [DataMember]
        public int Order { get; set; }
    }

    [DataContract]
    public class HtmlPosition : PagePosition
    {
        [DataMember]
        public string Html { get; set; }
    }

    [DataContract]
    public class HtmlBlockPosition : PagePosition
    {
        [DataMember]
        public string BlockName { get; set; }
    }

    [DataContract]
    public class ViewPosition : PagePosition
    {
        [DataMember]
        public string ViewName { get; set; }
    }
}
