/*
 * Reads one column definition from the attributes of an XML node and exposes it as read-only
 * properties, and Columns builds one of these for each node. Only the data attribute is required,
 * and every other attribute has a fallback. XmlElementName picks the alias over the data name when
 * an alias is set.
 */
using System;
using System.Xml;

namespace ISVLookup {
    public class Column {

        private string _attributeName;
        private bool _returnsData;
        private bool _isHidden;
        private int _width;
        private string _title;
        private string _header;
        private string _attribute;
        private string _dataType;
        private string _dataFormat;
        private string _alias;

        public Column(XmlNode node) {
            // The data attribute must be present: when it is missing, the indexer returns null and
            // reading InnerText throws.
            _attributeName = node.Attributes["data"].InnerText;

            XmlAttribute attrReturns = node.Attributes["return"];
            // Only the exact lowercase text true counts, so True or 1 leave the flag false.
            _returnsData = (attrReturns != null) && (attrReturns.InnerText == "true");

            XmlAttribute attrType = node.Attributes["type"];
            _isHidden = (attrType != null) && (attrType.InnerText == "hidden");

            XmlAttribute attrSize = node.Attributes["size"];
            // A missing size defaults to 100, while a present but non-numeric value makes
            // Int32.Parse throw a FormatException, so the whole column fails to load.
            string strSize = (attrSize == null) ? "100" : attrSize.InnerText;
            _width = Int32.Parse(strSize);

            XmlAttribute attrTitle = node.Attributes["title"];
            // Title falls back to an empty string, while header, attribute, dt and format fall
            // back to null.
            _title = (attrTitle == null) ? string.Empty : attrTitle.InnerText;

            XmlAttribute attrHeader = node.Attributes["header"];
            _header = (attrHeader == null) ? null : attrHeader.InnerText;

            XmlAttribute attrAttribute = node.Attributes["attribute"];
            _attribute = (attrAttribute == null) ? null : attrAttribute.InnerText;

            XmlAttribute attrDataType = node.Attributes["dt"];
            _dataType = (attrDataType == null) ? null : attrDataType.InnerText;

            XmlAttribute attrFormat = node.Attributes["format"];
            _dataFormat = (attrFormat == null) ? null : attrFormat.InnerText;

            XmlAttribute attrAlias = node.Attributes["alias"];
            // An empty alias is treated like a missing one, so XmlElementName never returns an
            // empty alias.
            _alias = (attrAlias == null || attrAlias.InnerText.Length == 0) ? null : attrAlias.InnerText;
        }

        public string AttributeName { get { return _attributeName; } }
        public bool ReturnsData { get { return _returnsData; } }
        public bool IsHidden { get { return _isHidden; } }
        public int Width { get { return _width; } }
        public string Title { get { return _title; } }
        public string Header { get { return _header; } }
        public string Attribute { get { return _attribute; } }
        public string DataFormat { get { return _dataFormat; } }
        public string DataType { get { return _dataType; } }
        public string Alias { get { return _alias; } }

        public string XmlElementName {
            get {
                if (this.Alias != null) {
                    return this.Alias;
                }
                return this.AttributeName;
            }
        }

    }
}
