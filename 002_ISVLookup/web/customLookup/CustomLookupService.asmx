<%@ WebService Language="C#" Class="ISVLookup.RelatedInformationService3.CustomLookupService" %>
