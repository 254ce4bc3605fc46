// Stands in for the maker's Telnoren.IoC object container: creates the parts that the
// application's assemblies export through MEF (System.ComponentModel.Composition).
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;

namespace Telnoren.IoC
{
    /// <summary>
    /// Creates exported parts. The catalog is every assembly in the application's bin folder
    /// (HttpRuntime.BinDirectory in a web application, else the AppDomain base directory).
    /// Each call gives new objects; a contract nobody exports gives null.
    /// </summary>
    public static class ObjectContainer
    {
        private static readonly object sync = new object();
        private static CompositionContainer container;

        private static CompositionContainer Container
        {
            get
            {
                if (container == null)
                {
                    lock (sync)
                    {
                        if (container == null)
                        {
                            container = new CompositionContainer(BuildCatalog(BinDirectory), true);
                        }
                    }
                }
                return container;
            }
        }

        private static string BinDirectory
        {
            get
            {
                // Only an ASP.NET application domain has ".appPath"; outside one, touching
                // HttpRuntime makes Mono's System.Web take over ConfigurationManager, which then no
                // longer reads the application's own config file.
                if (AppDomain.CurrentDomain.GetData(".appPath") != null
                    && HttpRuntime.AppDomainAppId != null && !string.IsNullOrEmpty(HttpRuntime.BinDirectory))
                {
                    return HttpRuntime.BinDirectory;
                }
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        private static ComposablePartCatalog BuildCatalog(string folder)
        {
            var catalog = new AggregateCatalog();
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    var assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                    var assemblyCatalog = new AssemblyCatalog(assembly);
                    // Reading the parts here makes an assembly whose types cannot be loaded fail
                    // now, so it is left out instead of breaking every later lookup.
                    if (assemblyCatalog.Parts.Any())
                    {
                        catalog.Catalogs.Add(assemblyCatalog);
                    }
                }
                catch (BadImageFormatException) { }
                catch (FileLoadException) { }
                catch (FileNotFoundException) { }
                catch (ReflectionTypeLoadException) { }
                catch (TypeLoadException) { }
            }
            return catalog;
        }

        /// <summary>
        /// Asks for new (NonShared) instances; parts that insist on being shared are given as
        /// they are.
        /// </summary>
        private static List<Export> GetExports(Type type, string contractName)
        {
            var name = string.IsNullOrEmpty(contractName) ? AttributedModelServices.GetContractName(type) : contractName;
            var identity = AttributedModelServices.GetTypeIdentity(type);
            var exports = Container.GetExports(new ContractBasedImportDefinition(name, identity, null,
                ImportCardinality.ZeroOrMore, false, false, CreationPolicy.NonShared)).ToList();
            if (exports.Count == 0)
            {
                exports = Container.GetExports(new ContractBasedImportDefinition(name, identity, null,
                    ImportCardinality.ZeroOrMore, false, false, CreationPolicy.Any)).ToList();
            }
            return exports;
        }

        public static T CreateInstance<T>()
        {
            return (T)CreateInstance(typeof(T), null);
        }

        /// <summary>
        /// contractName null means the type's own contract.
        /// </summary>
        public static T CreateInstance<T>(string contractName)
        {
            return (T)CreateInstance(typeof(T), contractName);
        }

        public static object CreateInstance(Type type)
        {
            return CreateInstance(type, null);
        }

        /// <summary>
        /// One export gives a new instance of it. A class that nobody exports is made with its
        /// parameterless constructor. More than one export of a contract is an error here, since
        /// only one can be meant.
        /// </summary>
        private static object CreateInstance(Type type, string contractName)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            var exports = GetExports(type, contractName);
            if (exports.Count > 1)
            {
                throw new InvalidOperationException(string.Format("{0} parts export {1}; one was expected.",
                    exports.Count, contractName ?? type.FullName));
            }
            if (exports.Count == 1)
            {
                return exports[0].Value;
            }
            if (string.IsNullOrEmpty(contractName) && !type.IsInterface && !type.IsAbstract && !type.ContainsGenericParameters
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return null;
        }

        /// <summary>
        /// A new instance of every export of T, e.g. every installed payment add-in.
        /// </summary>
        public static IEnumerable<T> CreateInstances<T>()
        {
            return CreateInstances<T>(null);
        }

        public static IEnumerable<T> CreateInstances<T>(string contractName)
        {
            return GetExports(typeof(T), contractName).Select(i => (T)i.Value).ToList();
        }
    }
}
