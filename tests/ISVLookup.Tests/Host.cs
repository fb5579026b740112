/*
 * Starts the program under test through start.sh, on ports of its own and with a temporary copy of
 * the site, and gives tests helpers to fetch pages, call the lookup SOAP service and pull names
 * out of the returned HTML or XML. The constructor copies the site, adds the test lookup
 * definitions, starts bash and then blocks until an output line starts with "Ready." or the
 * process exits. Dispose stops the process and deletes the copy. Parallel test runs are switched
 * off for the whole assembly, so tests run one at a time against these fixed ports.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ISVLookup.Tests {
    /// <summary>
    /// The program as it runs: ./start.sh on ports of its own, serving a copy of the site that
    /// also holds the tests' lookup definitions. Every host is a web process of its own, with its
    /// own 20 lookups.
    /// </summary>
    public class Host : IDisposable {
        /// <summary>
        /// Set once, when Host is first used, by walking up from the test binaries to the first
        /// folder that holds start.sh.
        /// </summary>
        public static readonly string Root = FindRoot();
        public readonly int CrmPort;
        readonly int _webPort;
        /// <summary>
        /// A new folder name for each host, so that hosts do not share a site copy.
        /// </summary>
        readonly string _site = Path.Combine(Path.GetTempPath(), "isvlookup-site-" + Guid.NewGuid().ToString("N"));
        readonly Process _process;
        readonly StringBuilder _output = new StringBuilder();

        protected Host(int crmPort, int webPort, int fastCgiPort) {
            CrmPort = crmPort;
            _webPort = webPort;
            Copy(Path.Combine(Root, "002_ISVLookup/web"), _site);
            // The test definitions come from the lookup folder beside the test binaries. Passing
            // true to File.Copy lets one of them replace a site definition of the same name.
            foreach (string definition in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lookup"))) {
                File.Copy(definition, Path.Combine(_site, "customLookup/lookup", Path.GetFileName(definition)), true);
            }

            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(Root, "start.sh"));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            // start.sh gets its three ports and the site folder only through these variables.
            start.EnvironmentVariables["CRM_PORT"] = crmPort.ToString();
            start.EnvironmentVariables["WEB_PORT"] = webPort.ToString();
            start.EnvironmentVariables["FASTCGI_PORT"] = fastCgiPort.ToString();
            start.EnvironmentVariables["SITE"] = _site;
            // This is set by the first line starting with "Ready." or by the process exiting, so
            // the wait below ends in either case.
            ManualResetEvent ready = new ManualResetEvent(false);
            _process = new Process { StartInfo = start, EnableRaisingEvents = true };
            // Both streams feed one buffer under a lock because the two handlers can run on
            // different threads at once. The buffer becomes the error text if startup fails.
            DataReceivedEventHandler read = (sender, e) => {
                lock (_output) _output.AppendLine(e.Data);
                if (e.Data != null && e.Data.StartsWith("Ready.")) ready.Set();
            };
            _process.OutputDataReceived += read;
            _process.ErrorDataReceived += read;
            _process.Exited += (sender, e) => ready.Set();
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // HasExited tells an exit apart from readiness, since both set the event. The host is
            // disposed before throwing, so its process is stopped and its folder removed.
            if (!ready.WaitOne(TimeSpan.FromMinutes(5)) || _process.HasExited) {
                Dispose();
                throw new InvalidOperationException("start.sh did not get ready:\n" + _output);
            }
        }

        static string FindRoot() {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start.sh"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>
        /// Copies files, then subfolders, recursively. File.Copy is called without overwrite, so
        /// the target must be new.
        /// </summary>
        static void Copy(string from, string to) {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>GETs a page of the site; an error status comes back with its page.</summary>
        public string Get(string pathAndQuery, out HttpStatusCode status) {
            return Send((HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + _webPort + pathAndQuery), null, out status);
        }

        /// <summary>
        /// Fails the test unless the status is 200, with the page as the failure message.
        /// </summary>
        public string Get(string pathAndQuery) {
            HttpStatusCode status;
            string body = Get(pathAndQuery, out status);
            Assert.True(status == HttpStatusCode.OK, body);
            return body;
        }

        /// <summary>Calls a method of CustomLookupService.asmx and returns its result string.</summary>
        public string Soap(string method, string parameters) {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + _webPort + "/customLookup/CustomLookupService.asmx");
            request.ContentType = "text/xml; charset=utf-8";
            // The SOAPAction is the quoted web-services namespace plus the method name, which
            // ASP.NET web services use to pick the method.
            request.Headers["SOAPAction"] = "\"http://schemas.microsoft.com/crm/2006/WebServices/" + method + "\"";
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<" + method + " xmlns=\"http://schemas.microsoft.com/crm/2006/WebServices\">" + parameters + "</" + method + "></soap:Body></soap:Envelope>";
            HttpStatusCode status;
            string body = Send(request, envelope, out status);
            Assert.True(status == HttpStatusCode.OK, body);
            XmlDocument response = new XmlDocument();
            response.LoadXml(body);
            // Returns the inner text of the first element named method + "Result", so an XML
            // result comes back as a string that the caller parses again.
            return response.GetElementsByTagName(method + "Result")[0].InnerText;
        }

        /// <summary>
        /// A non-null body makes the request a POST; otherwise it stays a GET.
        /// </summary>
        static string Send(HttpWebRequest request, string body, out HttpStatusCode status) {
            if (body != null) {
                request.Method = "POST";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try {
                response = (HttpWebResponse)request.GetResponse();
            } catch (WebException ex) when (ex.Response != null) {
                response = (HttpWebResponse)ex.Response;
            }
            using (response) {
                status = response.StatusCode;
                using (StreamReader reader = new StreamReader(response.GetResponseStream())) return reader.ReadToEnd();
            }
        }

        /// <summary>The text of the first group of each match, in order.</summary>
        public static string[] All(string text, string pattern) {
            MatchCollection matches = Regex.Matches(text, pattern);
            string[] result = new string[matches.Count];
            // Each pattern needs a first capture group; without one, every entry comes back empty.
            for (int i = 0; i < matches.Count; i++) result[i] = matches[i].Groups[1].Value;
            return result;
        }

        /// <summary>The first cell of each lookup grid row.</summary>
        public static string[] GridNames(string page) {
            // A row counts only if it has an oid, an icon cell, and then its name in a nobr cell.
            return All(page, "<tr class=\"grid\" oid=\"[^\"]*\"><td[^>]*><img[^>]*></td><td class=\"grid\"><nobr>([^<]*)</nobr>");
        }

        /// <summary>The title of each form-assistant row.</summary>
        public static string[] AssistantNames(string html) {
            return All(html, "class=\"InformationItem\"[^>]* title=\"([^\"]*)\"");
        }

        /// <summary>The fullname of each row that RetrieveMultiple.aspx returns.</summary>
        public string[] RetrieveNames(string query) {
            XmlDocument result = new XmlDocument();
            result.LoadXml(Get("/customLookup/RetrieveMultiple.aspx?customLookupClass=contact&" + query));
            // The reply is loaded and serialized again, so it must be well-formed XML, and the
            // regex sees the attributes with the double quotes that XmlDocument writes.
            return All(result.OuterXml, "<result fullname=\"([^\"]*)\"");
        }

        public void Dispose() {
            // TERM is sent through the kill command, and the host waits up to a minute for the
            // exit before the site copy is deleted.
            if (!_process.HasExited) {
                Process.Start("kill", "-TERM " + _process.Id).WaitForExit();
                _process.WaitForExit(60000);
            }
            Directory.Delete(_site, true);
        }
    }

    /// <summary>The host of the jobs and of the grid's rules.</summary>
    public class SiteHost : Host {
        /// <summary>
        /// Uses fixed ports 15555, 18080 and 19000; LimitHost takes the next port up for each.
        /// </summary>
        public SiteHost() : base(15555, 18080, 19000) { }
    }

    /// <summary>
    /// Binds SiteHost to the "site" collection, so every class marked with it shares one host,
    /// created before the first of them runs and disposed after the last.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteHost> { }
}
