/*
 * Defines XML-serializable list category types in the web services namespace.
 */
using System.Xml.Serialization;

namespace ISVLookup.RelatedInformationService3 {
    /// <summary>
    /// XmlInclude lets the serializer accept a DynamicApiListCategory wherever an ApiListCategory
    /// is declared, writing it with an xsi:type marker.
    /// </summary>
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [XmlInclude(typeof(DynamicApiListCategory))]
    public class ApiListCategory : ListCategory {
        public string EntityName;

        public string MethodName;
    }

    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class DynamicApiListCategory : ApiListCategory {
        public object[] TypeCodeMap;
    }
}
