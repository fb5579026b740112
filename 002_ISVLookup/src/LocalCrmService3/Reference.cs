/*
 * SOAP client proxy for a record service that exposes two operations, Fetch and Delete, along with
 * the query classes its serializer knows. Both operations use Bare parameter style, so each
 * argument is its own element in the SOAP body in the WebServices namespace instead of sitting
 * inside a wrapper. Each call sends CallerIdValue as a SOAP header when the field is non-null, so
 * setting it once on an instance applies to every later call. The query classes are plain field
 * holders that nest recursively through FilterExpression and LinkEntity; neither shown operation
 * takes them as parameters.
 */
namespace ISVLookup.LocalCrmService3 {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;


    /// <summary>
    /// The XmlInclude for FilterExpression arrays registers that array type with the serializer
    /// alongside the proxy's own parameter types.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CrmServiceSoap", Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FilterExpression[]))]
    public class CrmService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Header source for Fetch and Delete. A null value sends no header, and the same object is
        /// reused by every call until it is replaced.
        /// </summary>
        public CallerId CallerIdValue;
        
        /// <summary>
        /// Default endpoint fixed at construction. Reassign Url before calling to reach a different
        /// server.
        /// </summary>
        public CrmService() {
            this.Url = "http://127.0.0.1:2525/mscrmservices/2006/crmservice.asmx";
        }
        
        /// <summary>
        /// SoapHeader names the field whose value becomes the header. Bare style with an explicit
        /// namespace makes fetchXml a top-level body element instead of a child of a Fetch wrapper.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("CallerIdValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/Fetch", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
        public string Fetch([System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] string fetchXml) {
            // The query goes out as one string and the reply comes back as one string, so building
            // and parsing the XML inside them is left to the caller.
            object[] results = this.Invoke("Fetch", new object[] {
                        fetchXml});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous Fetch. The CallerIdValue in effect when this method runs is the one sent.
        /// </summary>
        public System.IAsyncResult BeginFetch(string fetchXml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Fetch", new object[] {
                        fetchXml}, callback, asyncState);
        }
        
        public string EndFetch(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Attribute order does not matter here: Delete also sends CallerIdValue as a header and
        /// uses Bare style.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/Delete", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("CallerIdValue")]
        public void Delete([System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] string entityName, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] System.Guid id) {
            // Nothing is returned, so only a thrown exception signals that the delete failed.
            this.Invoke("Delete", new object[] {
                        entityName,
                        id});
        }
        
        public System.IAsyncResult BeginDelete(string entityName, System.Guid id, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Delete", new object[] {
                        entityName,
                        id}, callback, asyncState);
        }
        
        /// <summary>
        /// Must still be called after BeginDelete, because errors from the request are only
        /// rethrown here.
        /// </summary>
        public void EndDelete(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
    }
    
    /// <summary>
    /// XmlRoot sets the header element's own namespace to WebServices, while XmlType puts its child
    /// CallerGuid in CoreTypes.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class CallerId : System.Web.Services.Protocols.SoapHeader {
        
        public System.Guid CallerGuid;
    }
    
    /// <summary>
    /// Paging request made of a page number, a per-page count and a cookie string, carried as
    /// given.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class PagingInfo {
        
        public int PageNumber;
        
        public int Count;
        
        public string PagingCookie;
    }
    
    /// <summary>
    /// Join description. LinkCriteria filters the joined entity, and LinkEntities nests further
    /// joins, so a query can form a tree of joins of any depth.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class LinkEntity {
        
        public string LinkFromAttributeName;
        
        public string LinkFromEntityName;
        
        public string LinkToEntityName;
        
        public string LinkToAttributeName;
        
        public JoinOperator JoinOperator;
        
        public FilterExpression LinkCriteria;
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LinkEntity[] LinkEntities;
    }
    
    /// <summary>
    /// Recursive filter. Filters holds child FilterExpression items named Filter, and Conditions
    /// holds leaf tests named Condition.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class FilterExpression {
        
        public LogicalOperator FilterOperator;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Condition", IsNullable=false)]
        public ConditionExpression[] Conditions;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Filter", IsNullable=false)]
        public FilterExpression[] Filters;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class ConditionExpression {
        
        public string AttributeName;
        
        public ConditionOperator Operator;
        
        /// <summary>
        /// Values are typed object, so each Value element needs an xsi:type to deserialize to a
        /// primitive.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Value")]
        public object[] Values;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class OrderExpression {
        
        public string AttributeName;
        
        public OrderType OrderType;
    }
    
    /// <summary>
    /// Abstract root shared by QueryExpression and QueryByAttribute. Only those two subclasses are
    /// registered for xsi:type resolution.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QueryByAttribute))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QueryExpression))]
    public abstract class QueryBase {
        
        public string EntityName;
        
        public ColumnSetBase ColumnSet;
    }
    
    /// <summary>
    /// Abstract marker with no fields. The concrete choice between ColumnSet and AllColumns is
    /// carried only by the xsi:type on the element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ColumnSet))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AllColumns))]
    public abstract class ColumnSetBase {
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class ColumnSet : ColumnSetBase {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Attribute", IsNullable=false)]
        public string[] Attributes;
    }
    
    /// <summary>
    /// Has no fields. Its meaning lies entirely in its type name appearing as the xsi:type.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class AllColumns : ColumnSetBase {
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class QueryExpression : QueryBase {
        
        public bool Distinct;
        
        public PagingInfo PageInfo;
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LinkEntity[] LinkEntities;
        
        public FilterExpression Criteria;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Order", IsNullable=false)]
        public OrderExpression[] Orders;
    }
    
    /// <summary>
    /// Attributes and Values are separate arrays, and nothing in this class keeps their lengths
    /// equal.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class QueryByAttribute : QueryBase {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Attribute", IsNullable=false)]
        public string[] Attributes;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Value")]
        public object[] Values;
        
        public PagingInfo PageInfo;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Order", IsNullable=false)]
        public OrderExpression[] Orders;
    }
}
