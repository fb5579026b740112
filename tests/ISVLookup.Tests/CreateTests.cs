/*
 * Checks, through pages of the running site, how the lookup page draws the New button and the
 * create script for each create style and for an entity without privileges. Both classes in the
 * site collection share one SiteHost, so each request here uses up one of that process's lookups.
 */
using Xunit;

namespace ISVLookup.Tests {
    /// <summary>
    /// The create button and script, through the tests' own definitions: dynamic.xml reads its
    /// style from the createStyle parameter, account.xml is an entity without privileges. 6 lookups.
    /// </summary>
    [Collection("site")]
    public class CreateTests {
        /// <summary>
        /// The script body expected when no create action applies, here for the disabled style and
        /// for an empty style value.
        /// </summary>
        const string NoScript = "function ralviro_createNewEntity() {\r\n}\r\n";
        readonly Host _host;

        public CreateTests(SiteHost host) {
            _host = host;
        }

        /// <summary>
        /// The FULL row expects the style value to match regardless of case, and with cld_otc and
        /// cld_id it expects a locAddRelatedToNonForm call carrying those values instead of the
        /// edit window.
        /// </summary>
        [Theory]
        [InlineData("createStyle=quick", "<button  id=\"btnNew\"", "openStdDlg('/_forms/QuickCreateReturn/quickcreate.aspx?crmFormSubmitObjectType=' + selObjects.value")]
        [InlineData("createStyle=full", "<button  id=\"btnNew\"", "window.open('/userdefined/edit.aspx?etc=2', '_blank', 'width=800, height=600');")]
        [InlineData("createStyle=FULL&cld_otc=1&cld_id={A002}", "<button  id=\"btnNew\"", "window.execScript(\"locAddRelatedToNonForm(2,1,'{A002}', '')\");")]
        [InlineData("createStyle=disabled", "<button disabled id=\"btnNew\"", NoScript)]
        [InlineData("createStyle=", null, NoScript)]
        public void TheDynamicStyleComesFromTheNamedParameter(string query, string button, string script) {
            string page = _host.Get("/customLookup/LookupSingle.aspx?customLookupClass=dynamic&searchValue=Anna&" + query);
            // A null button means the page must hold no New button at all, as for an empty
            // createStyle value.
            if (button == null) {
                Assert.DoesNotContain("id=\"btnNew\"", page);
            } else {
                Assert.Contains(button, page);
            }
            Assert.Contains(script, page);
        }

        [Fact]
        public void AnEntityWithoutPrivilegesDisablesTheNewButton() {
            string page = _host.Get("/customLookup/LookupSingle.aspx?customLookupClass=account&searchValue=");
            Assert.Contains("<button disabled id=\"btnNew\"", page);
            // An empty searchValue still lists the account's rows, and the ampersand in the name
            // must arrive HTML-encoded.
            Assert.Contains("<tr class=\"grid\" oid=\"{0000A002-0000-4000-8000-00000000A002}\">", page);
            Assert.Contains("<td class=\"grid\"><nobr>Fabrikam &amp; Sons</nobr></td>", page);
        }
    }
}
