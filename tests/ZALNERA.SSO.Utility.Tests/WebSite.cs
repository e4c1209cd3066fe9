/*
 * Hosts the example site in its own ASP.NET application domain so tests can request real pages and
 * read back the status, Location header and body. With keeps one WebSite per settings list. The
 * constructor copies Default.aspx, a Web.config with app settings overridden, and every DLL from
 * the test output into a fresh temp directory, then creates a PageRunner inside that host. Get
 * calls across to the PageRunner, which drives HttpRuntime with a CapturingRequest and waits for
 * its end-of-request signal; Run writes a generated page first. Sites and pageCount are shared by
 * all tests, so access to them goes through a lock or Interlocked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml;

namespace ZALNERA.SSO.Utility.Tests
{
    /// <summary>
    /// Runs pages of a temporary copy of example/ in-process through ASP.NET's full pipeline.
    /// </summary>
    public sealed class WebSite
    {
        /// <summary>
        /// Keyed by the joined settings, so every test asking for the same overrides reuses one
        /// host and its directory instead of copying the site again.
        /// </summary>
        private static readonly Dictionary<string, WebSite> Sites = new Dictionary<string, WebSite>();
        /// <summary>
        /// Shared counter that gives each generated page a distinct file name, even across threads.
        /// </summary>
        private static int pageCount;
        /// <summary>
        /// Proxy to an object living in the hosted application domain; every request goes through
        /// it.
        /// </summary>
        private readonly PageRunner runner;

        public string Dir { get; private set; }

        /// <summary>The example site with the given app settings (key, value, ...) overridden.</summary>
        public static WebSite With(params string[] settings)
        {
            // Without the lock, two parallel tests with the same settings could both build a site.
            lock (Sites)
            {
                WebSite site;
                // Example: With("UseProxyUrl", "true") gives the key "UseProxyUrl|true", and
                // With() gives the empty key.
                string key = string.Join("|", settings);
                if (!Sites.TryGetValue(key, out site))
                {
                    Sites[key] = site = new WebSite(settings);
                }
                return site;
            }
        }

        private WebSite(string[] settings)
        {
            string example = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent directories from the test output directory until one contains
            // example/Web.config.
            while (!File.Exists(Path.Combine(example, "example", "Web.config")))
            {
                example = Path.GetDirectoryName(example.TrimEnd('/'));
            }
            example = Path.Combine(example, "example");

            // The "N" Guid gives each site a fresh directory, so repeated or parallel runs don't
            // collide.
            Dir = Path.Combine(Path.GetTempPath(), "sso-site-" + Guid.NewGuid().ToString("N"));
            // ASP.NET loads the application's assemblies from bin.
            Directory.CreateDirectory(Path.Combine(Dir, "bin"));
            File.Copy(Path.Combine(example, "Default.aspx"), Path.Combine(Dir, "Default.aspx"));
            var config = new XmlDocument();
            config.Load(Path.Combine(example, "Web.config"));
            // Settings are read in pairs: the even index is the appSettings key and the next entry
            // is its new value. Each key must already exist in the example Web.config, because the
            // node SelectSingleNode returns is cast and used directly.
            for (int i = 0; i < settings.Length; i += 2)
            {
                ((XmlElement)config.SelectSingleNode("//appSettings/add[@key='" + settings[i] + "']")).SetAttribute("value", settings[i + 1]);
            }
            config.Save(Path.Combine(Dir, "Web.config"));
            // Copies the test assemblies, including the library under test, so that pages
            // inheriting BasePage compile and run in the host.
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(dll, Path.Combine(Dir, "bin", Path.GetFileName(dll)));
            }
            // This must follow the DLL copy: the new domain, rooted at Dir with virtual path "/",
            // creates PageRunner from assemblies it finds in bin.
            runner = (PageRunner)ApplicationHost.CreateApplicationHost(typeof(PageRunner), "/", Dir);
        }

        /// <summary>Requests a page of the site; headers are "Name: value".</summary>
        public PageResult Get(string page, string query = "", params string[] headers)
        {
            // The array order is status, Location, body, as PageRunner.Run builds it; Location
            // stays null when no Location header was sent.
            string[] result = runner.Run(page, query, headers);
            return new PageResult { Status = int.Parse(result[0]), Location = result[1], Body = result[2] };
        }

        /// <summary>Writes a page (inheriting BasePage) whose Page_Load runs the code, and requests it.</summary>
        public PageResult Run(string code, params string[] headers)
        {
            // Example: the third call in a run writes "t3.aspx".
            string page = "t" + Interlocked.Increment(ref pageCount) + ".aspx";
            // The code is inserted verbatim into Page_Load, so it must be valid C# statements. The
            // import lets it call the library's classes unqualified.
            File.WriteAllText(Path.Combine(Dir, page),
                "<%@ Page Language=\"C#\" Inherits=\"ZALNERA.SSO.Utility.BasePage\" %>\n" +
                "<%@ Import Namespace=\"ZALNERA.SSO.Utility\" %>\n" +
                "<script runat=\"server\">void Page_Load(object sender, EventArgs e) { " + code + " }</script>\n");
            return Get(page, "", headers);
        }
    }

    /// <summary>
    /// Holds what one request produced.
    /// </summary>
    public class PageResult
    {
        public int Status;
        public string Location;
        public string Body;
    }

    /// <summary>
    /// Created inside the hosted domain and called from the test domain through remoting. It hands
    /// back only strings.
    /// </summary>
    public sealed class PageRunner : MarshalByRefObject
    {
        public string[] Run(string page, string query, string[] headers)
        {
            var body = new StringWriter();
            var request = new CapturingRequest(page, query, body, headers);
            // Status, Location and the body are read only after Done is set, or after 60 seconds.
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            return new[] { request.Status.ToString(), request.Location, body.ToString() };
        }

        /// <summary>
        /// A null lease means the proxy never expires, so a site cached in Sites stays usable for
        /// the whole test run.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// Records the response status and Location, and supplies the test's request headers to the
    /// pipeline.
    /// </summary>
    internal sealed class CapturingRequest : SimpleWorkerRequest
    {
        private readonly string[][] headers;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        /// <summary>
        /// Stays 200 if the pipeline never sends a status.
        /// </summary>
        public int Status = 200;
        public string Location;

        public CapturingRequest(string page, string query, TextWriter output, string[] headers) : base(page, query, output)
        {
            // Each header is split at its first ": " into name and value; a header without ": "
            // becomes a one-element array.
            this.headers = Array.ConvertAll(headers, h => h.Split(new[] { ": " }, 2, StringSplitOptions.None));
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Status = statusCode;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            // Known headers are routed through their name, so Location is caught whether ASP.NET
            // sends it as known or unknown.
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name == "Location")
            {
                Location = value;
            }
        }

        /// <summary>
        /// Fixed host name, so URLs built from the request use localhost.
        /// </summary>
        public override string GetServerName()
        {
            return "localhost";
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return headers;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            string[] header = Array.Find(headers, h => string.Equals(h[0], name, StringComparison.OrdinalIgnoreCase));
            return header == null ? null : header[1];
        }

        public override void EndOfRequest()
        {
            // Called when the pipeline finishes; this releases the wait in PageRunner.Run.
            Done.Set();
        }
    }
}
