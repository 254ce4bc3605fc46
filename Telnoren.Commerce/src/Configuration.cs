using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Web;

namespace Telnoren.Commerce
{
    /// <summary>
    /// The shop's settings, read from the application's configuration: appSettings of the same
    /// names as these members, each with a default, and the connection string
    /// "TelnorenCommerceConnectionString".
    /// </summary>
    public static class Configuration
    {
        private const string ConnectionStringName = "TelnorenCommerceConnectionString";

        private static string Setting(string key, string defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// The application's virtual root, ending in "/" (default: the web application's path).
        /// </summary>
        public static string AppRootPath
        {
            get
            {
                // Only an ASP.NET application domain has ".appPath"; outside one, HttpRuntime is not
                // touched (it would make Mono's System.Web take over ConfigurationManager).
                var path = Setting("AppRootPath", (AppDomain.CurrentDomain.GetData(".appPath") != null ? HttpRuntime.AppDomainAppVirtualPath : null) ?? "/");
                return path.EndsWith("/") ? path : path + "/";
            }
        }

        /// <summary>
        /// The folder under AppRootPath that holds the uploaded images.
        /// </summary>
        public static string ImageFolderName
        {
            get { return Setting("ImageFolderName", "images"); }
        }

        public static string BrandLogoFolder
        {
            get { return Setting("BrandLogoFolder", "brand"); }
        }

        public static string CategoryPhotoFolder
        {
            get { return Setting("CategoryPhotoFolder", "category"); }
        }

        public static string ProductImageFolder
        {
            get { return Setting("ProductImageFolder", "product"); }
        }

        public static string ScriptFolder
        {
            get { return Setting("ScriptFolder", "~/Scripts"); }
        }

        /// <summary>
        /// The password given to logins that are made without one, e.g. by the role provider.
        /// </summary>
        public static string DefaultPassword
        {
            get { return Setting("DefaultPassword", "Change.Me1"); }
        }

        public static string ImageNotAvailable_Thumbnail
        {
            get { return Setting("ImageNotAvailable_Thumbnail", AppRootPath + ImageFolderName + "/no-image.png"); }
        }

        public static string ImageNotAvailable_Detail
        {
            get { return Setting("ImageNotAvailable_Detail", AppRootPath + ImageFolderName + "/no-image.png"); }
        }

        /// <summary>
        /// Rows per page in lists.
        /// </summary>
        public static int PageSize
        {
            get
            {
                int size;
                return int.TryParse(Setting("PageSize", null), out size) && size > 0 ? size : 20;
            }
        }

        /// <summary>
        /// The URL of the folder holding one size of the images of a folder, e.g.
        /// "/images/product/Detail/"; the image's file name follows it.
        /// </summary>
        public static string FindImageUrlBase(string folder, string sizeName)
        {
            return AppRootPath.Replace("\\", "/") + ImageFolderName + "/" + folder + "/" + sizeName + "/";
        }

        /// <summary>
        /// A new, closed connection to the shop database, made by the ADO.NET provider that the
        /// connection string names (its providerName, registered with DbProviderFactories).
        /// </summary>
        public static IDbConnection FindConnection()
        {
            var setting = ConfigurationManager.ConnectionStrings[ConnectionStringName];
            if (setting == null)
            {
                throw new ConfigurationErrorsException("The connection string '" + ConnectionStringName + "' is not configured.");
            }
            var providerName = string.IsNullOrEmpty(setting.ProviderName) ? "System.Data.SqlClient" : setting.ProviderName;
            var connection = DbProviderFactories.GetFactory(providerName).CreateConnection();
            connection.ConnectionString = setting.ConnectionString;
            return connection;
        }
    }
}
