// Stands in for the CMS's content services (Telnoren.CMS.Content.Services): they write the
// repository to disk under RepositoryPath.BasePhysicalPath/{repository}.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;
using Telnoren.CMS.Content.Models;

namespace Telnoren.CMS.Content.Services
{
    internal static class Store
    {
        public static void Save(string path, object item)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                new DataContractSerializer(item.GetType()).WriteObject(stream, item);
            }
        }

        public static string FolderPath(Repository repository, string folderName)
        {
            return Path.Combine(repository.PhysicalPath, "Folders", folderName);
        }
    }

    public class RepositoryManager
    {
        public void Add(Repository repository)
        {
            Store.Save(Path.Combine(repository.PhysicalPath, "setting.config"), repository);
        }
    }

    public class SchemaManager
    {
        public void Add(Repository repository, Schema schema)
        {
            Store.Save(Path.Combine(repository.PhysicalPath, "Schemas", schema.Name, "setting.config"), schema);
        }

        /// <summary>
        /// Writes a plain template of each form type asked for: the fields of the item, or of
        /// each item for List and Grid.
        /// </summary>
        public void ResetForm(Repository repository, string schemaName, FormType formType)
        {
            var schemaPath = Path.Combine(repository.PhysicalPath, "Schemas", schemaName);
            Schema schema;
            using (var stream = File.OpenRead(Path.Combine(schemaPath, "setting.config")))
                schema = (Schema)new DataContractSerializer(typeof(Schema)).ReadObject(stream);
            var fields = string.Concat(schema.Columns.OrderBy(o => o.Order).Select(o => "<div>" + HttpUtility.HtmlEncode(o.Label) + ": @item[\"" + o.Name + "\"]</div>"));
            Directory.CreateDirectory(Path.Combine(schemaPath, "Templates"));
            foreach (var type in Enum.GetValues(typeof(FormType)).Cast<FormType>().Where(o => (formType & o) == o))
                File.WriteAllText(Path.Combine(schemaPath, "Templates", type + ".cshtml"), type == FormType.List || type == FormType.Grid
                    ? "@foreach (var item in Model) {" + fields + "}" : "@{ var item = Model; }" + fields);
        }
    }

    public class TextFolderManager
    {
        public void Add(Repository repository, TextFolder folder)
        {
            Store.Save(Path.Combine(Store.FolderPath(repository, folder.Name), "setting.config"), folder);
        }
    }

    public class TextContentManager
    {
        /// <summary>
        /// Saves one content item of the folder; each posted file goes to ~files/{UUID}/ and its
        /// path into the value of its field.
        /// </summary>
        public TextContent Add(Repository repository, TextFolder folder, NameValueCollection values, HttpFileCollectionBase files, IEnumerable<string> categories, string userId)
        {
            var content = new TextContent()
            {
                UUID = Guid.NewGuid().ToString("N"),
                FolderName = folder.Name,
                SchemaName = folder.SchemaName,
                Values = new Dictionary<string, string>()
            };
            foreach (var key in values.AllKeys)
                content.Values[key] = values[key];
            content.Published = "True".IgnoreCaseEquals(values["Published"]);
            var folderPath = Store.FolderPath(repository, folder.Name);
            foreach (var key in files.AllKeys)
            {
                var file = files[key];
                if (file == null || file.ContentLength == 0)
                    continue;
                var relativePath = "~files/" + content.UUID + "/" + Path.GetFileName(file.FileName);
                Directory.CreateDirectory(Path.Combine(folderPath, "~files", content.UUID));
                file.SaveAs(Path.Combine(folderPath, relativePath));
                content.Values[key] = relativePath;
            }
            Store.Save(Path.Combine(folderPath, "Contents", content.UUID + ".config"), content);
            return content;
        }
    }
}
