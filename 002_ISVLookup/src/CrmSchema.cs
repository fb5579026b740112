/*
 * Declares the enums shared by the lookup code and by the XML-serialized CRM web service types.
 * Each CRM enum carries an XmlType namespace, so XmlSerializer reads and writes its member names
 * under the 2006 Metadata, WebServices or Query schema namespace that the service expects. Enums
 * marked Flags use power-of-two values so that several options can be combined in one value.
 * Several enums declare only one or two members, so they can carry only those values.
 */
using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System.ComponentModel.Design;
using ISVLookup.LocalCrmService3;
using System.Web.Services;



namespace ISVLookup
{
    /// <summary>
    /// Plain enums with no serialization attributes; their integer values follow declaration order,
    /// starting at zero.
    /// </summary>
    public enum LookupMode { Lookup, Assistant }
    public enum CreateButtonOptions { Quick, Full, Disabled, Hidden, Dynamic };
}


namespace ISVLookup.CrmMetadataService3
{
    /// <summary>
    /// Each member is a separate bit, so an entity can match several types at once, e.g. UserOwned
    /// | BusinessOwned = 6; test with a bitwise AND rather than ==.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/Metadata")]
    [FlagsAttribute()]
    public enum OwnershipTypes
    {

        UnOwned = 1,

        UserOwned = 2,

        BusinessOwned = 4,

        OrgOwned = 8,
    }

    /// <summary>
    /// Not a flags enum, so a value holds exactly one level; XmlSerializer writes the member name,
    /// so renaming a member changes the XML it produces.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/Metadata")]
    public enum AttributeRequiredLevel
    {

        None,

        SystemRequired,

        Required,

        Recommended,

        ReadOnly,
    }

    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/Metadata")]
    public enum AttributeType
    {

        Boolean,

        Customer,

        DateTime,

        Decimal,

        Float,

        Integer,

        Internal,

        Lookup,

        Memo,

        Money,

        Owner,

        PartyList,

        Picklist,

        PrimaryKey,

        State,

        Status,

        String,

        UniqueIdentifier,

        Virtual,

        CalendarRules,
    }

    /// <summary>
    /// All is its own bit (16), not the union of the other four (1|2|4|8 = 15), so setting the four
    /// smaller flags does not equal All.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/WebServices")]
    [FlagsAttribute()]
    public enum MetadataFlags
    {

        EntitiesOnly = 1,

        IncludeAttributes = 2,

        IncludeRelationships = 4,

        IncludePrivileges = 8,

        All = 16,
    }

    /// <summary>
    /// Mirrors MetadataFlags bit for bit, and All is again a distinct bit rather than the
    /// combination of the others.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/WebServices")]
    [FlagsAttribute()]
    public enum EntityFlags
    {

        EntityOnly = 1,

        IncludeAttributes = 2,

        IncludeRelationships = 4,

        IncludePrivileges = 8,

        All = 16,
    }

    /// <summary>
    /// Only the zero value is declared, so a combined mask can hold nothing but None.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/Metadata")]
    [FlagsAttribute()]
    public enum DisplayMasks
    {

        None = 0,
    }

    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/Metadata")]
    public enum PrivilegeType
    {

        None,
    }
}

namespace ISVLookup.RelatedInformationService3
{

    /// <summary>
    /// Serialized under the WebServices namespace rather than Metadata, unlike the enums above.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/WebServices")]
    public enum CustomerPreferenceType
    {

        Resources,

        Services,

        DayOfTheWeek,

        TimeOfDay,
    }
}

namespace ISVLookup.LocalCrmService3
{
    /// <summary>
    /// Query-namespace enums used inside query expressions sent to the CRM service.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/Query")]
    public enum LogicalOperator
    {

        And,

        Or,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/Query")]
    public enum OrderType
    {

        Ascending,

        Descending,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/Query")]
    public enum JoinOperator
    {

        Inner,

        LeftOuter,

        Natural,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/crm/2006/Query")]
    public enum ConditionOperator
    {

        /// <summary>
        /// Only Equal is declared, so this type can express only that single operator when
        /// serialized.
        /// </summary>
        Equal,
    }
}
