// Stands in for the CMS's view model (Telnoren.CMS.Sites.Models.View): the template sits in
// Views/{Name}/template{FileExtension}, the setting with its data rules beside it.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telnoren.CMS.Sites.Models
{
    [DataContract]
    public class View
    {
        public View()
        {
            DataRules = new List<DataRuleSetting>();
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string EngineName { get; set; }

        [DataMember]
        public virtual string FileExtension { get; set; }

        /// <summary>
        /// The content queries whose results the template reads by their DataName.
        /// </summary>
        [DataMember]
        public List<DataRuleSetting> DataRules { get; set; }

        public string Body { get; set; }

        public IEnumerable<string> RelativePaths
        {
            get { return new[] { "Views" }; }
        }

        public string TemplateFileName
        {
            get { return "template" + FileExtension; }
        }
    }

    public enum TakeOperation
    {
        List,
        First
    }

    /// <summary>
    /// Takes contents of a folder: a page of them, or the one the page URL names.
    /// </summary>
    [DataContract]
    public class DataRuleSetting
    {
        [DataMember]
        public string DataName { get; set; }

        [DataMember]
        public string FolderName { get; set; }

        [DataMember]
        public TakeOperation TakeOperation { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public int Top { get; set; }

        [DataMember]
        public string SortField { get; set; }

        [DataMember]
        public bool SortDescending { get; set; }
    }
}
