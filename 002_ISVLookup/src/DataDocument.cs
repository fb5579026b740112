/*
 * Accumulates query results as an XML document whose resultset root holds one result element per
 * row and one attribute per column value. It then serializes the document either raw or
 * HTML-encoded for embedding in a page.
 */
using System.Xml;
using System.Web;

namespace ISVLookup {
    /// <summary>
    /// Create xml in client expected xml
    /// </summary>
    public class DataDocument {

        private XmlDocument _data;
        public DataDocument() {
            _data = new XmlDocument();
            _data.AppendChild(_data.CreateXmlDeclaration("1.0", "UTF-8", null));
            _data.AppendChild(_data.CreateElement("resultset"));
        }

        public XmlElement AddRow() {
            XmlElement eleResult = _data.CreateElement("result");
            _data.DocumentElement.AppendChild(eleResult);
            return eleResult;
        }

        public XmlAttribute AddColumn(XmlElement dataRow, string attributeName, string attributeValue) {
            XmlAttribute result = _data.CreateAttribute(attributeName);
            result.Value = attributeValue;
            // If the row already has an attribute with this name, Append replaces it, so duplicate
            // column names keep only the last value.
            dataRow.Attributes.Append(result);
            return result;
        }

        public string ToXml(HttpServerUtility serverUtility) {
            return serverUtility.HtmlEncode(_data.OuterXml);
        }

        public string ToRawXml() {
            return _data.OuterXml;
        }
    }
}
