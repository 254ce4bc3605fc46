// Stands in for the CMS's common runtime helpers (Telnoren.CMS.Common.Runtime.RuntimeKit).
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Telnoren.CMS.Common.Runtime
{
    public static class RuntimeKit
    {
        public static T XmlDeserialize<T>(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return XmlDeserialize<T>(stream);
            }
        }

        public static T XmlDeserialize<T>(Stream stream)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>
        /// The first manifest resource of the loaded assemblies whose name is, or ends with "." and,
        /// the given name.
        /// </summary>
        public static Stream LoadEmbeddedResource(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(o => !o.IsDynamic))
            {
                var resource = assembly.GetManifestResourceNames().FirstOrDefault(o => o == name || o.EndsWith("." + name));
                if (resource != null)
                    return assembly.GetManifestResourceStream(resource);
            }
            throw new FileNotFoundException("Can not find the embedded resource.", name);
        }
    }
}
