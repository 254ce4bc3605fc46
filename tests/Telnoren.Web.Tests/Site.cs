using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// Tests of the site share the started site: mark each test class [Collection(Site.Name)].
    /// </summary>
    [CollectionDefinition(Site.Name)]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    /// <summary>
    /// The web shop as the README starts it (./scripts/web.sh start: database, application server
    /// and nginx on WEB_PORT, default 8088, and the PayPal stand-in on PAYPAL_PORT, default 5590).
    /// It is started when it or the stand-in does not answer; it is built beforehand by the test
    /// command, and left running afterwards.
    /// </summary>
    public class Site
    {
        public const string Name = "Site";

        public static readonly string BaseUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("WEB_PORT") ?? "8088");

        public static readonly string PayPalUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PAYPAL_PORT") ?? "5590");

        /// <summary>
        /// The project's root folder.
        /// </summary>
        public static readonly string Root = FindRoot();

        public Site()
        {
            if (!Answers(BaseUrl + "/Content/Site.css") || !Answers(PayPalUrl + "/", HttpStatusCode.NotFound))
            {
                Start();
            }
            // The first page compiles the views; after a database reset the application may also
            // meet a dropped pooled connection once or twice before it answers again.
            for (var i = 0; !Answers(BaseUrl + "/Home/Index"); i++)
            {
                if (i == 10)
                {
                    throw new InvalidOperationException("The site does not answer " + BaseUrl + "/Home/Index");
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Whether the address answers with the status (the stand-in has nothing at its root).
        /// </summary>
        private static bool Answers(string url, HttpStatusCode status = HttpStatusCode.OK)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 60000;
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == status;
                }
            }
            catch (WebException e)
            {
                using (var response = e.Response as HttpWebResponse)
                {
                    return response != null && response.StatusCode == status;
                }
            }
        }

        private static string FindRoot()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "scripts", "web.sh")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            return root;
        }

        private static void Start()
        {
            var log = Path.Combine(Path.GetTempPath(), "telnoren-web-start.log");
            // The output goes to a file: the servers started in the background must not hold a
            // pipe of this process.
            var start = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"./scripts/web.sh start >'" + log + "' 2>&1\"")
            {
                WorkingDirectory = Root,
                UseShellExecute = false
            });
            start.WaitForExit();
            if (start.ExitCode != 0)
            {
                throw new InvalidOperationException("./scripts/web.sh start failed:\n" + File.ReadAllText(log));
            }
        }
    }
}
