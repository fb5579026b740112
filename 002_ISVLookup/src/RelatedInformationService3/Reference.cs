/*
 * SOAP client proxy for one operation, GetContextHtml, which posts a Context object together with
 * a form XML string and a submit id and returns HTML as a string. Context.Items is a mixed array
 * whose members are told apart by element name: each XmlElement attribute maps one name to one
 * class. The Category classes form an inheritance tree, with Category, InternalControlCategory,
 * EntityCategory and ListCategory as abstract levels and concrete leaves such as LookupList and
 * FetchListCategory. XmlInclude on each base lists the descendants the serializer must know, and
 * only the concrete classes can be created during deserialization.
 */
namespace ISVLookup.RelatedInformationService3 {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;


    /// <summary>
    /// Registers Category and object arrays with the serializer so that Context.Items and Category
    /// subclasses map correctly.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RelatedInformationSoap", Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Category))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
    public class RelatedInformation : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Fixed default endpoint. Assign Url before calling to target a different server.
        /// </summary>
        public RelatedInformation() {
            this.Url = "http://ralvirocrm/AppWebServices/RelatedInformation.asmx";
        }
        
        /// <summary>
        /// Wrapped document style: the request is a GetContextHtml element holding context, formXml
        /// and formSubmitId as children in that order.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/GetContextHtml", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetContextHtml(Context context, string formXml, string formSubmitId) {
            // Context is serialized as nested XML, while formXml travels as an ordinary string
            // element that the serializer escapes.
            object[] results = this.Invoke("GetContextHtml", new object[] {
                        context,
                        formXml,
                        formSubmitId});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetContextHtml(Context context, string formXml, string formSubmitId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetContextHtml", new object[] {
                        context,
                        formXml,
                        formSubmitId}, callback, asyncState);
        }
        
        /// <summary>
        /// Takes the IAsyncResult from BeginGetContextHtml and returns the HTML string, or rethrows
        /// the call's error.
        /// </summary>
        public string EndGetContextHtml(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
    
    /// <summary>
    /// Describes one context sent to GetContextHtml: tab and form identifiers, the Items list and
    /// display data.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class Context {
        
        public int TabIndex;
        
        public int FormObjectType;
        
        public System.Guid FormId;
        
        /// <summary>
        /// The element name decides the class, so reading an item means type-testing it. Elements
        /// under Context whose names are not listed are not added to Items. TypeCodeMapping is not
        /// a Category, which is why the array is object[].
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ApiListCategory", typeof(ApiListCategory))]
        [System.Xml.Serialization.XmlElementAttribute("CustomerPreferencesListCategory", typeof(CustomerPreferencesListCategory))]
        [System.Xml.Serialization.XmlElementAttribute("DynamicApiListCategory", typeof(DynamicApiListCategory))]
        [System.Xml.Serialization.XmlElementAttribute("FetchListCategory", typeof(FetchListCategory))]
        [System.Xml.Serialization.XmlElementAttribute("FollowUpCategory", typeof(FollowUpCategory))]
        [System.Xml.Serialization.XmlElementAttribute("LookupList", typeof(LookupList))]
        [System.Xml.Serialization.XmlElementAttribute("ResourceSpecificationTreeCategory", typeof(ResourceSpecificationTreeCategory))]
        [System.Xml.Serialization.XmlElementAttribute("SubjectTreeCategory", typeof(SubjectTreeCategory))]
        [System.Xml.Serialization.XmlElementAttribute("TextCategory", typeof(TextCategory))]
        [System.Xml.Serialization.XmlElementAttribute("TipsCategory", typeof(TipsCategory))]
        [System.Xml.Serialization.XmlElementAttribute("TypeCodeMapping", typeof(TypeCodeMapping))]
        public object[] Items;
        
        public string ContextId;
        
        public string ControlId;
        
        public string DisplayName;
        
        public int OrderIndex;
    }
    
    /// <summary>
    /// Abstract root of every category. Its XmlInclude list registers descendants so a
    /// Category-typed value is written and read with the right xsi:type.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerPreferencesListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TipsCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubjectTreeCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LookupList))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FetchListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ApiListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DynamicApiListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResourceSpecificationTreeCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FollowUpCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InternalControlCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TextCategory))]
    public abstract class Category {
        
        public string CategoryId;
        
        public string CssClass;
        
        public string DisplayName;
        
        public int OrderIndex;
    }
    
    /// <summary>
    /// Abstract middle level with no fields of its own. TextCategory and FollowUpCategory derive
    /// straight from Category and sit outside this branch.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerPreferencesListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DynamicApiListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FetchListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ApiListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LookupList))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResourceSpecificationTreeCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubjectTreeCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityCategory))]
    public abstract class InternalControlCategory : Category {
    }
    
    /// <summary>
    /// Adds an object type code and dependent-field data to every entity-based category below it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerPreferencesListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DynamicApiListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FetchListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ApiListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LookupList))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResourceSpecificationTreeCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubjectTreeCategory))]
    public abstract class EntityCategory : InternalControlCategory {
        
        public int ObjectType;
        
        public string[] DependantFieldNames;
        
        /// <summary>
        /// Jagged array written as nested arrays. NestingLevel 1 applies this item setting to the
        /// inner string arrays instead of the outer level.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)]
        public string[][] DependantFieldMap;
    }
    
    /// <summary>
    /// Concrete leaf with no added fields. It differs from SubjectTreeCategory only by its element
    /// name and type.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class ResourceSpecificationTreeCategory : EntityCategory {
    }
    
    /// <summary>
    /// Not part of the Category tree; it appears in Context.Items only under the TypeCodeMapping
    /// element name.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TypeCodeMapping {
        
        public int TypeCode;
        
        public string EntityName;
        
        public string MethodName;
        
        public string DisplayNameResourceId;
    }
    
    /// <summary>
    /// Concrete text category that carries DisplayText. TipsCategory derives from it and is
    /// registered here so TextCategory-typed values can hold it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TipsCategory))]
    public class TextCategory : Category {
        
        public string DisplayText;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TipsCategory : TextCategory {
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class FollowUpCategory : Category {
        
        public int EntityType;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class SubjectTreeCategory : EntityCategory {
    }
    
    /// <summary>
    /// Abstract list level. Its fields are inherited by CustomerPreferencesListCategory, LookupList
    /// and FetchListCategory.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerPreferencesListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DynamicApiListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FetchListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ApiListCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LookupList))]
    public abstract class ListCategory : EntityCategory {
        
        public string GridEmptyMessageResourceId;
        
        public int TargetObjectType;
        
        public string DisplayAttribute;
        
        public string DisplayField;
        
        public string ValueField;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CustomerPreferencesListCategory : ListCategory {
        
        public CustomerPreferenceType PreferenceType;
        
        /// <summary>
        /// Held as a single string here, while LookupList.LookupTypes uses an int array.
        /// </summary>
        public string ObjectTypes;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class LookupList : ListCategory {
        
        public string LookupClass;
        
        /// <summary>
        /// Array of int type codes serialized as repeated child elements. An absent element leaves
        /// the field null.
        /// </summary>
        public int[] LookupTypes;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class FetchListCategory : ListCategory {
        
        public bool AutoGeneratedFetchXml;
        
        /// <summary>
        /// A plain string element, so the XML text it carries is escaped on the wire instead of
        /// being embedded as markup.
        /// </summary>
        public string FetchXml;
    }
}
