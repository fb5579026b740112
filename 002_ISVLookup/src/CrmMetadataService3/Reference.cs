/*
 * Client-side SOAP proxy and data classes for a metadata web service. MetadataService turns each
 * call into a SOAP request through its SoapHttpClientProtocol base class, and XmlSerializer maps
 * the reply onto Metadata, EntityMetadata, AttributeMetadata and the related classes below. Every
 * operation comes as a blocking method plus a Begin/End pair; the IAsyncResult returned by a Begin
 * call must be passed to the matching End call to get the result or see the error. The data
 * classes are plain public fields, so the XML element names come from the field names and the
 * namespaces from each XmlType attribute. AttributeMetadata subclasses are registered with
 * XmlInclude so the serializer can build the concrete class named by an xsi:type in the response.
 */
namespace ISVLookup.CrmMetadataService3 {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;


    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these proxy methods. WebServiceBinding ties
    /// every method to the named SOAP binding and namespace. The XmlInclude entries make the two
    /// array types known to the serializer when it builds its mappings.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MetadataServiceSoap", Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityMetadata[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AttributeMetadata[]))]
    public class MetadataService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Url starts at a fixed default address. A caller that targets another server must assign
        /// Url after construction and before the first call, because every Invoke and BeginInvoke
        /// reads it.
        /// </summary>
        public MetadataService() {
            this.Url = "http://crmserver/mscrmservices/2006/metadataservice.asmx";
        }
        
        /// <summary>
        /// Wrapped document style means the request body is one RetrieveMetadata element holding a
        /// flags child, and the reply wrapper holds the single return value. The first string is
        /// sent as the SOAPAction and has to match the server's operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/RetrieveMetadata", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Metadata RetrieveMetadata(MetadataFlags flags) {
            // Invoke serializes the argument array against this method's parameter list and posts
            // the request synchronously. It returns the deserialized return values, and a SOAP
            // fault from the server surfaces as a SoapException.
            object[] results = this.Invoke("RetrieveMetadata", new object[] {
                        flags});
            // Element 0 is the return value. The cast throws if the serializer produced another
            // type.
            return ((Metadata)(results[0]));
        }
        
        /// <summary>
        /// Sends the same request without blocking. The callback runs on completion, and asyncState
        /// comes back on the IAsyncResult so the callback can find its caller's context.
        /// </summary>
        public System.IAsyncResult BeginRetrieveMetadata(MetadataFlags flags, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RetrieveMetadata", new object[] {
                        flags}, callback, asyncState);
        }
        
        /// <summary>
        /// Needs the IAsyncResult from BeginRetrieveMetadata. It blocks if the reply has not
        /// arrived yet, and it rethrows any transport or SOAP error the request hit.
        /// </summary>
        public Metadata EndRetrieveMetadata(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Metadata)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/RetrieveEntityMetadata", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public EntityMetadata RetrieveEntityMetadata(string entityName, EntityFlags flags) {
            // entityName and flags must stay in this order because the values are matched to the
            // method's parameters by position.
            object[] results = this.Invoke("RetrieveEntityMetadata", new object[] {
                        entityName,
                        flags});
            // One EntityMetadata is returned. Its Attributes array can hold AttributeMetadata
            // subclasses.
            return ((EntityMetadata)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous form of RetrieveEntityMetadata. Same argument order, and the result is read
        /// with EndRetrieveEntityMetadata.
        /// </summary>
        public System.IAsyncResult BeginRetrieveEntityMetadata(string entityName, EntityFlags flags, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RetrieveEntityMetadata", new object[] {
                        entityName,
                        flags}, callback, asyncState);
        }
        
        public EntityMetadata EndRetrieveEntityMetadata(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((EntityMetadata)(results[0]));
        }
        
        /// <summary>
        /// Looks up a single attribute by entity name and attribute name. The wrapper element is
        /// RetrieveAttributeMetadata with both strings as children.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/RetrieveAttributeMetadata", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AttributeMetadata RetrieveAttributeMetadata(string entityName, string attributeName) {
            object[] results = this.Invoke("RetrieveAttributeMetadata", new object[] {
                        entityName,
                        attributeName});
            // The object can be any registered AttributeMetadata subclass, for example
            // StringAttributeMetadata or PicklistAttributeMetadata, so callers type-test it to
            // reach MaxLength, Options and similar fields.
            return ((AttributeMetadata)(results[0]));
        }
        
        public System.IAsyncResult BeginRetrieveAttributeMetadata(string entityName, string attributeName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RetrieveAttributeMetadata", new object[] {
                        entityName,
                        attributeName}, callback, asyncState);
        }
        
        public AttributeMetadata EndRetrieveAttributeMetadata(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AttributeMetadata)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/GetTimestamp", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTimestamp() {
            // The operation has no parameters, so an empty argument array is passed and the
            // request wrapper is an empty GetTimestamp element.
            object[] results = this.Invoke("GetTimestamp", new object[0]);
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetTimestamp(System.AsyncCallback callback, object asyncState) {
            // Asynchronous form of GetTimestamp. EndGetTimestamp returns the same string as the
            // blocking call.
            return this.BeginInvoke("GetTimestamp", new object[0], callback, asyncState);
        }
        
        public string EndGetTimestamp(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
    
    /// <summary>
    /// Top-level result of RetrieveMetadata: every returned entity plus a timestamp string, both
    /// kept exactly as received.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class Metadata {
        
        /// <summary>
        /// XML shape is an Entities wrapper with one Entity child per item. If the wrapper is
        /// absent, the field stays null, so callers should check it before iterating.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Entity", IsNullable=false)]
        public EntityMetadata[] Entities;
        
        public string Timestamp;
    }
    
    /// <summary>
    /// Describes one entity. Its Attributes, ReferencesFrom, ReferencesTo and Privileges arrays
    /// follow the same wrapper-and-item pattern as Metadata.Entities.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class EntityMetadata {
        
        public string Name;
        
        public int ObjectTypeCode;
        
        public string DisplayName;
        
        public string DisplayCollectionName;
        
        public string Description;
        
        public bool IsCustomEntity;
        
        /// <summary>
        /// Follows XmlSerializer's Specified convention. The flag is not written as an element; it
        /// records whether IsCustomEntity was present in the XML. When it is false, IsCustomEntity
        /// is only the default false and carries no information.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCustomEntitySpecified;
        
        public bool IsCustomizable;
        
        /// <summary>
        /// Companion flag for IsCustomizable under the same convention. Read IsCustomizable only
        /// when this flag is true.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCustomizableSpecified;
        
        public string ReportViewName;
        
        public string PrimaryField;
        
        public string PrimaryKey;
        
        public OwnershipTypes OwnershipType;
        
        /// <summary>
        /// Items are named Attribute and may carry an xsi:type, which produces one of the
        /// AttributeMetadata subclasses instead of the base class.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Attribute", IsNullable=false)]
        public AttributeMetadata[] Attributes;
        
        /// <summary>
        /// Items are named From. Each RelationshipMetadata links entities and attributes by name
        /// only, so resolving one means searching Entities by Name.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("From", IsNullable=false)]
        public RelationshipMetadata[] ReferencesFrom;
        
        /// <summary>
        /// Items are named To and hold the same RelationshipMetadata shape as ReferencesFrom.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("To", IsNullable=false)]
        public RelationshipMetadata[] ReferencesTo;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Privilege", IsNullable=false)]
        public SecurityPrivilege[] Privileges;
    }
    
    /// <summary>
    /// Base type for attribute descriptions. Only the subclasses listed in XmlInclude can be
    /// produced from an xsi:type. The last four listed declare the WebServices namespace instead of
    /// Metadata, so an xsi:type for them has to be qualified with that namespace to match.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StatusAttributeMetadata))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PicklistAttributeMetadata))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StateAttributeMetadata))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StringAttributeMetadata))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MoneyAttributeMetadata))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IntegerAttributeMetadata))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DecimalAttributeMetadata))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FloatAttributeMetadata))]
    public class AttributeMetadata {
        
        public string Name;
        
        public AttributeType Type;
        
        public string DisplayName;
        
        public string Description;
        
        /// <summary>
        /// Plain bool with no Specified companion. An absent element reads as false, the same as an
        /// explicit false.
        /// </summary>
        public bool IsCustomField;
        
        public AttributeRequiredLevel RequiredLevel;
        
        /// <summary>
        /// Declared as object, so the runtime type depends on the XML. A value carrying an xsi:type
        /// becomes that type, while untyped content comes back as raw XML nodes. Callers must
        /// type-test before use.
        /// </summary>
        public object DefaultValue;
        
        public bool ValidForCreate;
        
        public bool ValidForRead;
        
        public bool ValidForUpdate;
        
        public DisplayMasks DisplayMask;
        
        public string AttributeOf;
    }
    
    /// <summary>
    /// One entry of a picklist, made of a numeric OptionValue and its Description. StatusOption and
    /// StateOption extend it and are registered so that an Option-typed array can hold them.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StatusOption))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StateOption))]
    public class Option {
        
        public int OptionValue;
        
        public string Description;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class StateOption : Option {
        
        public int DefaultStatus;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class StatusOption : Option {
        
        public int State;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class SecurityPrivilege {
        
        /// <summary>
        /// Serialized as the Guid's standard text form and parsed back into a Guid. Malformed text
        /// fails deserialization.
        /// </summary>
        public System.Guid PrivilegeId;
        
        public PrivilegeType PrivilegeType;
        
        public string Name;
    }
    
    /// <summary>
    /// Relationship described entirely by entity and attribute names. No object references are
    /// held, so navigation has to go through name lookups.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class RelationshipMetadata {
        
        public string Name;
        
        public string ReferencingEntity;
        
        public string ReferencedEntity;
        
        public string ReferencingAttribute;
        
        public string ReferencedAttribute;
        
        public bool IsCustomRelationship;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class StatusAttributeMetadata : AttributeMetadata {
        
        public int NextValue;
        
        /// <summary>
        /// No element name is given, so each item element takes its type's name, StatusOption.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public StatusOption[] Options;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class PicklistAttributeMetadata : AttributeMetadata {
        
        public int NextValue;
        
        /// <summary>
        /// Items are named Option. Each one is a plain Option unless an xsi:type selects a
        /// subclass.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Option[] Options;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class StateAttributeMetadata : AttributeMetadata {
        
        /// <summary>
        /// Items are named StateOption, following the same default naming as the status options.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public StateOption[] Options;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class StringAttributeMetadata : AttributeMetadata {
        
        public int MaxLength;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class MoneyAttributeMetadata : AttributeMetadata {
        
        /// <summary>
        /// Money bounds use double while DecimalAttributeMetadata uses decimal, so values near the
        /// limits can round differently between the two.
        /// </summary>
        public double MinValue;
        
        public double MaxValue;
        
        public int Precision;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class IntegerAttributeMetadata : AttributeMetadata {
        
        public int MinValue;
        
        public int MaxValue;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class DecimalAttributeMetadata : AttributeMetadata {
        
        public decimal MinValue;
        
        public decimal MaxValue;
        
        public int Precision;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class FloatAttributeMetadata : AttributeMetadata {
        
        public float MinValue;
        
        public float MaxValue;
        
        public int Precision;
    }
}
