using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Telnoren.Web.Tests
{
    /// <summary>
    /// The built web shop, answering on WEB_PORT (default 8088): started with scripts/web.sh when
    /// it does not answer yet, and then stopped again (nginx and the application server only; the
    /// database stays for the other tests).
    /// </summary>
    public class AdminSite : IDisposable
    {
        public static readonly string Root = FindRoot();
        public readonly string BaseUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("WEB_PORT") ?? "8088");
        private readonly bool started;

        public AdminSite()
        {
            if (!Answers())
            {
                Run(Path.Combine(Root, "scripts", "web.sh"), "start");
                started = true;
            }
        }

        /// <summary>
        /// A client signed in as the given user (by default the seeded administrator).
        /// </summary>
        public AdminClient LogOn(string userName = "admin", string password = "Change.Me1")
        {
            var client = new AdminClient(BaseUrl);
            client.Post("/Status/LogOn", "UserName", userName, "Password", password);
            return client;
        }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public void Dispose()
        {
            if (!started)
                return;
            foreach (var name in new[] { "nginx.pid", "fastcgi.pid" })
            {
                var file = Path.Combine(Root, "run", "web", name);
                if (File.Exists(file))
                    Run("kill", File.ReadAllText(file).Trim());
            }
        }

        private bool Answers()
        {
            try
            {
                using (var response = (HttpWebResponse)WebRequest.Create(BaseUrl + "/Content/Site.css").GetResponse())
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (WebException)
            {
                return false;
            }
        }

        private static void Run(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { WorkingDirectory = Root, UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(file + " " + arguments + " failed: " + process.ExitCode);
            }
        }

        private static string FindRoot()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "Telnoren.slnx")))
                folder = folder.Parent;
            return folder.FullName;
        }
    }

    [CollectionDefinition("AdminSite")]
    public class AdminSiteCollection : ICollectionFixture<AdminSite>
    {
    }

    /// <summary>
    /// A cookie-keeping client that does not follow redirects.
    /// </summary>
    public class AdminClient
    {
        private readonly HttpClient http;

        public AdminClient(string baseUrl)
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
            {
                BaseAddress = new Uri(baseUrl)
            };
        }

        public Answer Get(string path)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, path));
        }

        /// <summary>
        /// Posts the form fields given as name, value, name, value…
        /// </summary>
        public Answer Post(string path, params string[] fields)
        {
            var pairs = Enumerable.Range(0, fields.Length / 2)
                .Select(i => new KeyValuePair<string, string>(fields[2 * i], fields[2 * i + 1]));
            return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = new FormUrlEncodedContent(pairs) });
        }

        public Answer Post(string path, HttpContent content)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = content });
        }

        private Answer Send(HttpRequestMessage request)
        {
            using (var response = http.SendAsync(request).Result)
            {
                return new Answer
                {
                    Status = (int)response.StatusCode,
                    Body = response.Content.ReadAsStringAsync().Result,
                    Location = response.Headers.Location == null ? null : response.Headers.Location.ToString()
                };
            }
        }
    }

    public class Answer
    {
        public int Status;
        public string Body;
        public string Location;

        public override string ToString()
        {
            return Status + " " + Location + " " + (Body.Length > 2000 ? Body.Substring(0, 2000) : Body);
        }
    }
}
