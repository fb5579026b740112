using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace ISVLookup.Tests {
    /// <summary>One test a job, through the running program.</summary>
    [Collection("site")]
    public class JobTests {
        /// <summary>
        /// {0} takes a lookup category, placed before the Tips category, and {1} takes the escaped
        /// additional parameters.
        /// </summary>
        const string Context = "<context><TabIndex>3</TabIndex><FormObjectType>1</FormObjectType><FormId>00000000-0000-0000-0000-000000000000</FormId>" +
            "{0}<TipsCategory><CategoryId>tips</CategoryId><DisplayName>Tips</DisplayName><OrderIndex>1</OrderIndex><DisplayText>Type part of a name.</DisplayText></TipsCategory>" +
            "<ContextId>ctx1</ContextId><ControlId>parentcustomerid</ControlId><DisplayName>Parent</DisplayName></context>" +
            "<formXml /><formSubmitId>form</formSubmitId><additionalParams>{1}</additionalParams>";
        public const string LookupList = "<LookupList><CategoryId>contactLookup</CategoryId><CssClass>CategoryData</CssClass><DisplayName>Contacts</DisplayName><OrderIndex>0</OrderIndex>" +
            "<ObjectType>2</ObjectType><TargetObjectType>2</TargetObjectType><DisplayField>fullname</DisplayField><LookupClass>BasicCustomer</LookupClass></LookupList>";
        /// <summary>
        /// The three contacts that searchValue=smi matches, in the order the pages list them.
        /// </summary>
        static readonly string[] Smi = { "Anna Smithers", "David Smith", "John Smithson" };

        readonly Host _host;

        public JobTests(SiteHost host) {
            _host = host;
        }

        public static string ContextHtml(Host host, string lookupList, string additionalParams) {
            // The additional parameters are XML-escaped, so the & between query pairs reaches the
            // service as text rather than markup.
            return host.Soap("GetContextHtml", String.Format(Context, lookupList, System.Security.SecurityElement.Escape(additionalParams)));
        }

        [Fact]
        public void SetupWritesTheLookupPageMessagesOrPrintsItsUsage() {
            string dir = Path.Combine(Path.GetTempPath(), "isvlookup-setup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try {
                // With no server argument, setup must still exit with 0, print its usage and write
                // no messages.xml.
                Assert.Contains("Usage: setup <Server>", Setup(dir, ""));
                Assert.False(File.Exists(Path.Combine(dir, "messages.xml")));

                Setup(dir, "127.0.0.1:" + _host.CrmPort);
                XmlDocument messages = new XmlDocument();
                messages.Load(Path.Combine(dir, "messages.xml"));
                Assert.Equal("Look Up Record", messages.SelectSingleNode("/messages/client/message[@id='LOCID_LOOKUP_TITLE']/@value").Value);
                Assert.Equal(4, messages.SelectNodes("/messages/client/message").Count);
                Assert.Equal("Order by {0}", messages.SelectSingleNode("/messages/server/message[@id='OrderBy']/@value").Value);
            } finally {
                Directory.Delete(dir, true);
            }
        }

        static string Setup(string dir, string arguments) {
            // Runs Setup.exe under mono from its Debug build output, so that build must exist
            // before these tests run.
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(Host.Root, "001_Setup/bin/Debug/net48/Setup.exe") + " " + arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = dir;
            using (Process setup = Process.Start(start)) {
                // Reading the output to its end before WaitForExit keeps a full pipe from stalling
                // the child.
                string output = setup.StandardOutput.ReadToEnd();
                setup.WaitForExit();
                Assert.Equal(0, setup.ExitCode);
                return output;
            }
        }

        [Fact]
        public void LookupSingleShowsTheMatchingRowsWithTheirData() {
            string page = _host.Get("/customLookup/LookupSingle.aspx?customLookupClass=contact&searchValue=smi");
            Assert.Equal(Smi, Host.GridNames(page));
            // The row's return data must sit in the page as an HTML-escaped result element with
            // fullname, parentcustomername and id.
            Assert.Contains("&lt;result fullname=&quot;David Smith&quot; parentcustomername=&quot;Contoso Ltd&quot; id=&quot;{0000C004-0000-4000-8000-00000000C004}&quot; /&gt;", page);
        }

        [Fact]
        public void RetrieveMultipleReturnsTheReturnColumnsOfTheMatchingRows() {
            XmlDocument result = new XmlDocument();
            result.LoadXml(_host.Get("/customLookup/RetrieveMultiple.aspx?customLookupClass=contact&searchValue=smi"));
            XmlNodeList rows = result.SelectNodes("/resultset/result");
            Assert.Equal(3, rows.Count);
            // rows[1] is David Smith, the second name of Smi, so RetrieveMultiple keeps the same
            // order as the lookup page.
            Assert.Equal("<result fullname=\"David Smith\" parentcustomername=\"Contoso Ltd\" id=\"{0000C004-0000-4000-8000-00000000C004}\" />", rows[1].OuterXml);
        }

        [Fact]
        public void GetContextHtmlWithACustomLookupClassBuildsThePanel() {
            string html = ContextHtml(_host, LookupList, "customLookupClass=contact&searchValue=smi");
            Assert.Equal(Smi, Host.AssistantNames(html));
            Assert.Contains("<td class=\"CategoryHeadingText\">Contacts</td>", html);
            Assert.Contains("<div class=\"CategoryDataArea\">Type part of a name.</div>", html);
        }

        [Fact]
        public void GetContextHtmlWithoutACustomLookupClassForwardsToTheCrmServer() {
            string html = ContextHtml(_host, LookupList, "searchValue=smi");
            Assert.Equal("<span class=\"Context\"><span class=\"Category\">Contacts</span><span class=\"Category\">Tips</span></span>", html);
        }

        public static string[] BodyTable(Host host, string sortColumns, int pageNum, int recsPerPage) {
            // The grid element resets the default namespace, so its children are not in the
            // web-services namespace. The sortColumns text is passed on as given.
            string grid = String.Format("<gridXml><grid xmlns=\"\"><sortColumns>{0}</sortColumns><pageNum>{1}</pageNum><recsPerPage>{2}</recsPerPage>" +
                "<parameters><customLookupClass>contact</customLookupClass></parameters></grid></gridXml>", sortColumns, pageNum, recsPerPage);
            XmlDocument result = new XmlDocument();
            result.LoadXml(host.Soap("GetGridBodyTable", grid));
            // gridHtml holds the grid HTML as escaped text, so its inner text is the HTML whose
            // row titles are read.
            return Host.AssistantNames(result.SelectSingleNode("/gridXml/gridHtml").InnerText);
        }

        [Fact]
        public void GetGridBodyTableReturnsTheRequestedPageInTheRequestedOrder() {
            // Five rows a page and page 2, so the expected names are rows six to ten, in
            // descending fullname order for fullname:0.
            Assert.Equal(new[] { "Grace Taylor", "Frank Wilson", "Eva Brown", "David Smith", "Carla Jones" }, BodyTable(_host, "fullname:0", 2, 5));
        }

        [Fact]
        public void ServiceReadsTheCurrentUserAndTheirAccessRights() {
            Service service = new Service("http://127.0.0.1:" + _host.CrmPort + "/mscrmservices/2006/crmservice.asmx", null);
            Assert.Equal(new Guid("00005001-0000-4000-8000-000000005001"), service.GetCurrentUserId());

            // Create comes through two roles, and a third one of the user's with depth 0 comes last:
            // the highest depth counts. Delete is held only by a role that the user lacks.
            bool canCreate, canDelete;
            service.GetAccessRights("contact", out canCreate, out canDelete);
            Assert.True(canCreate);
            Assert.False(canDelete);
        }
    }
}
