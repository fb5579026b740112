<%@ Application Language="C#" Inherits="ISVLookup.RelatedInformationService3.Global" %>
