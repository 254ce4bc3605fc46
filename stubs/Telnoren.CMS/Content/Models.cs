// Stands in for the CMS's content models (Telnoren.CMS.Content.Models): repository, schema,
// column, text folder and text content, stored as DataContract XML under RepositoryPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Telnoren.CMS.Content.Models
{
    [DataContract]
    public class Repository
    {
        public Repository(string name)
        {
            Name = name;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool EnableCustomTemplate { get; set; }

        public string PhysicalPath
        {
            get { return Path.Combine(Paths.RepositoryPath.BasePhysicalPath, Name); }
        }
    }

    [DataContract]
    public class Schema
    {
        public Schema()
        {
            Columns = new List<Column>();
        }

        public Schema(Repository repository, string name)
            : this()
        {
            Name = name;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<Column> Columns { get; set; }
    }

    public enum DataType
    {
        String,
        DateTime
    }

    [DataContract]
    public class Column
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string ControlType { get; set; }

        [DataMember]
        public bool ShowInGrid { get; set; }

        [DataMember]
        public DataType DataType { get; set; }

        [DataMember]
        public int Order { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public string Tooltip { get; set; }
    }

    [DataContract]
    public class TextFolder
    {
        public TextFolder(Repository repository, string name)
        {
            Name = name;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string SchemaName { get; set; }
    }

    [DataContract]
    public class TextContent
    {
        [DataMember]
        public string UUID { get; set; }

        [DataMember]
        public string FolderName { get; set; }

        [DataMember]
        public string SchemaName { get; set; }

        [DataMember]
        public bool Published { get; set; }

        [DataMember]
        public Dictionary<string, string> Values { get; set; }
    }

    [Flags]
    public enum FormType
    {
        List = 1,
        Create = 2,
        Edit = 4,
        Grid = 8,
        Search = 16,
        Preview = 32
    }
}

namespace Telnoren.CMS.Content.Models.Paths
{
    public static class RepositoryPath
    {
        private static string basePhysicalPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cms_Data", "Contents");
        public static string BasePhysicalPath
        {
            get { return basePhysicalPath; }
            set { basePhysicalPath = value; }
        }
    }
}
