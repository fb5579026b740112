/*
 * Exercises the lookup grid of a running site over HTTP, using a host fixture that xUnit injects
 * for the "site" collection. The tests cover wildcard search, sorting, paging images, column
 * formatting and headers, assistant rows, and the rejection of bad lookup classes or a missing
 * lookup list. Each test builds a query string, fetches a page or context HTML through the host,
 * and checks either the extracted names or exact HTML fragments.
 */
using System.Net;
using Xunit;

namespace ISVLookup.Tests {
    /// <summary>The rules of the grid, through the running site: 9 lookups of its 20.</summary>
    [Collection("site")]
    public class GridTests {
        readonly Host _host;

        /// <summary>
        /// The injected SiteHost is kept under its base type Host, so tests call the instance
        /// members of Host and reach the static helpers through Host.
        /// </summary>
        public GridTests(SiteHost host) {
            _host = host;
        }

        [Fact]
        public void SearchWildcardsBecomeLikePatternsAndAnEmptySearchFindsAll() {
            // A pattern with * or ? is not wrapped in %, so only a name that ends in Sm?th matches.
            Assert.Equal(new[] { "David Smith" }, _host.RetrieveNames("searchValue=*Sm%3Fth"));
            // An empty searchValue returns all twelve contacts, and the paging test depends on
            // that count: five per page gives pages of 5, 5 and 2.
            Assert.Equal(12, _host.RetrieveNames("searchValue=").Length);
        }

        [Fact]
        public void SortColumnsWithAscendingSuffix() {
            // The ":1" suffix on birthdate asks for ascending order, so the oldest of these
            // contacts comes first.
            Assert.Equal(new[] { "David Smith", "Leo Harris", "Frank Wilson" }, JobTests.BodyTable(_host, "birthdate:1", 1, 3));
        }

        [Fact]
        public void MoreRecordsEnablesTheNextPageImage() {
            // On page 1 of 12 records, more records follow, so the next-page image is page_R1. The
            // first-page image is disabled because the grid is already on the first page.
            string first = _host.Get("/customLookup/LookupSingle.aspx?customLookupClass=contact&searchValue=&recsPerPage=5&pageNum=1");
            Assert.Equal(5, Host.GridNames(first).Length);
            Assert.Contains("id=\"_nextPageImg\" src=\"/_grid/imgs/page_R1.gif\"", first);
            Assert.Contains("<img disabled alttitle=\"Load first page\"", first);

            // Page 3 holds records 11 and 12 and nothing follows, so the next-page image is
            // disabled and uses page_R0. The first-page image is enabled, which leaves an empty
            // slot and two spaces before alttitle.
            string last = _host.Get("/customLookup/LookupSingle.aspx?customLookupClass=contact&searchValue=&recsPerPage=5&pageNum=3");
            Assert.Equal(new[] { "Karen White", "Leo Harris" }, Host.GridNames(last));
            Assert.Contains("<img disabled alttitle=\"Load next page\" id=\"_nextPageImg\" src=\"/_grid/imgs/page_R0.gif\"", last);
            Assert.Contains("<img  alttitle=\"Load first page\"", last);
        }

        [Fact]
        public void ColumnsAreFormattedAndHeadedAsTheDefinitionSays() {
            string page = _host.Get("/customLookup/LookupSingle.aspx?customLookupClass=contact&searchValue=David");
            // dt="date" and dt="int" with a format, the name attribute of a lookup value, and the
            // hidden id column that only returns data.
            Assert.Contains("<td class=\"grid\"><nobr>David Smith</nobr></td><td class=\"grid\"><nobr>david@contoso.example</nobr></td>" +
                "<td class=\"grid\"><nobr>30.07.1968</nobr></td><td class=\"grid\"><nobr>03</nobr></td><td class=\"grid\"><nobr>Contoso Ltd</nobr></td>" +
                "<td class=\"grid\"><nobr>&lt;?xml", page);
            // A header from the metadata, and one from the definition.
            Assert.Contains("title=\"Order by Full Name\"><nobr>Full Name<img", page);
            Assert.Contains("title=\"Order by E-mail Address\"><nobr>E-mail Address<img", page);
            Assert.Contains("You have ", page);
        }

        [Fact]
        public void AssistantRowsShowTheAssistantFieldEncoded() {
            // The ampersand in Fabrikam's name comes back encoded as &amp;.
            Assert.Equal(new[] { "Adventure Works", "Contoso Ltd", "Fabrikam &amp; Sons" },
                Host.AssistantNames(JobTests.ContextHtml(_host, JobTests.LookupList, "customLookupClass=account&searchValue=")));
            // dynamic.xml's assistant field is not one of its columns.
            Assert.Equal(new[] { "anna@adventure-works.example" },
                Host.AssistantNames(JobTests.ContextHtml(_host, JobTests.LookupList, "customLookupClass=dynamic&searchValue=Anna")));
        }

        [Fact]
        public void ALookupClassOutsideTheLookupFolderIsRefused() {
            HttpStatusCode status;
            // "../x" would resolve outside the lookup folder, so the site answers with status 500
            // and a fixed message.
            string page = _host.Get("/customLookup/LookupSingle.aspx?customLookupClass=../x", out status);
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Contains("The lookup class does not refer to a definition file in the lookup directory.", page);
        }

        [Fact]
        public void GetContextHtmlWithoutALookupListIsInvalid() {
            // Passing an empty lookup list to the context call returns a plain error string
            // instead of HTML.
            Assert.Equal("Invalid parameters passed.", JobTests.ContextHtml(_host, "", "customLookupClass=contact"));
        }
    }
}
