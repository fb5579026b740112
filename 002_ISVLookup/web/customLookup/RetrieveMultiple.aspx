<%@ Page Language="C#" AutoEventWireup="false" Inherits="ISVLookup.RetrieveMultiple" ContentType="text/xml" %><%= ToXml() %>
