/*
 * Checks, in the test process and without a host, the defaults and fallbacks of the grid's
 * parameter, column, message, option and log classes, each built from an XML fragment or a query
 * collection.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web.Services.Protocols;
using System.Xml;
using Xunit;

namespace ISVLookup.Tests {
    /// <summary>The rules of the parts that the grid rests on, in process.</summary>
    public class UnitTests {
        static XmlDocument Xml(string xml) {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void GridParamsClampThePageAndRecordsPerPage() {
            NameValueCollection query = new NameValueCollection();
            // A NameValueCollection built this way ignores key case, so "pagenum" is found as well
            // as "pageNum". Both values are zero and out of range, so the expected values are the
            // fallbacks.
            query["pagenum"] = "0";
            query["recsPerPage"] = "0";
            GridParams gridParams = new GridParams(query);
            Assert.Equal(1, gridParams.PageNumber);
            Assert.Equal(50, gridParams.RecordsPerPage);
            // The number of split pieces minus one is the number of occurrences, so the HTML must
            // hold the pageNum div exactly once.
            Assert.Equal(1, gridParams.GetGridParamsHtml().Split(new[] { "id=\"pageNum\"" }, StringSplitOptions.None).Length - 1);

            gridParams.SetRecordsPerPage("7");
            // Each unparsable value follows a valid one and is expected to leave it in place, so 7
            // and 3 remain.
            gridParams.SetRecordsPerPage("seven");
            gridParams.SetPageNumber("3");
            gridParams.SetPageNumber("three");
            Assert.Equal(7, gridParams.RecordsPerPage);
            Assert.Equal(3, gridParams.PageNumber);
            Assert.Contains("<div id=\"pageNum\" value=\"3\"></div>", gridParams.GetGridParamsHtml());
        }

        [Fact]
        public void ColumnReadsItsAttributes() {
            // The test expects return="True" to give ReturnsData false, so only lower-case true
            // counts. With no size, the width is 100; with an empty alias, the element name is the
            // data attribute.
            Column plain = new Column(Xml("<column data=\"fullname\" return=\"True\" alias=\"\" />").DocumentElement);
            Assert.Equal(100, plain.Width);
            Assert.False(plain.ReturnsData);
            Assert.False(plain.IsHidden);
            Assert.Equal("", plain.Title);
            Assert.Null(plain.Header);
            Assert.Equal("fullname", plain.XmlElementName);

            Column full = new Column(Xml("<column data=\"parentcustomerid\" return=\"true\" type=\"hidden\" size=\"80\" alias=\"parent\" />").DocumentElement);
            Assert.Equal(80, full.Width);
            Assert.True(full.ReturnsData);
            Assert.True(full.IsHidden);
            // With an alias set, XmlElementName is the alias instead of the data attribute.
            Assert.Equal("parent", full.XmlElementName);
        }

        [Fact]
        public void MessagesMatchIdsCaseInsensitively() {
            Messages messages = new Messages(Xml("<m><message id=\"SearchFor\" value=\"Look for:\" title=\"t\" /></m>"), "/m/message");
            // Ids match regardless of case, and an unknown id is expected to give an entry with an
            // empty Value, not null or an exception.
            Assert.Equal("Look for:", messages["searchfor"].Value);
            Assert.Equal("t", messages["SEARCHFOR"].Title);
            Assert.Equal("", messages["Unknown"].Value);
        }

        [Fact]
        public void OptionsReadTheCreateStyleAndLogOnlyWhenAPathIsGiven() {
            string folder = Path.Combine(Path.GetTempPath(), "isvlookup-options-" + Guid.NewGuid().ToString("N"));
            string log = Path.Combine(folder, "lookup.log");
            try {
                Options options = new Options(Xml("<o><create style=\"Dynamic\" parameter=\"createStyle\" /><distinct>true</distinct>" +
                    "<log mode=\"all\" path=\"" + log + "\" /></o>"), "/o");
                Assert.Equal(CreateButtonOptions.Dynamic, options.CreateButtonStyle);
                Assert.Equal("createStyle", options.CreateButtonParameter);
                Assert.True(options.Distinct);
                // MaxRowsBeforeScroll is absent from the XML, so 10 is its default.
                Assert.Equal(10, options.MaxRowsBeforeScroll);
                options.LogTrace("traced {0}", 1);
                Assert.Contains("traced 1", File.ReadAllText(log));
                // A SoapException without detail must still have its message logged.
                options.LogError(new SoapException("fault without detail", SoapException.ServerFaultCode));
                Assert.Contains("Message: fault without detail", File.ReadAllText(log));

                // An unknown style such as window gives Hidden, while a missing create element
                // gives Quick.
                Assert.Equal(CreateButtonOptions.Hidden, new Options(Xml("<o><create style=\"window\" /></o>"), "/o").CreateButtonStyle);
                Assert.Equal(CreateButtonOptions.Quick, new Options(Xml("<o />"), "/o").CreateButtonStyle);
            } finally {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LogWritesTraceEntriesOnlyInModeAll() {
            string path = Path.GetTempFileName();
            try {
                // All four logs write to one temp file and add to it, since the checks below find
                // entries from each.
                Log errors = new Log(path, LogOptionsConverter.Convert("Errors"));
                errors.Trace("trace in errors mode");
                errors.Error("error {0}", 1);
                Log all = new Log(path, LogOptionsConverter.Convert("all"));
                all.Trace("trace in all mode");
                // A null mode switches off even errors.
                new Log(path, LogOptionsConverter.Convert(null)).Error("error in no mode");

                string text = File.ReadAllText(path);
                Assert.DoesNotContain("trace in errors mode", text);
                Assert.Contains("error 1", text);
                Assert.Contains("trace in all mode", text);
                Assert.DoesNotContain("error in no mode", text);
            } finally {
                File.Delete(path);
            }
        }
    }
}
