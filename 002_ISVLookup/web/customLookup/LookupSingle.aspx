<%@ Page Language="C#" AutoEventWireup="false" Inherits="ISVLookup.LookupSingle" %>
<html>
<head>
<title>Look Up Record</title>
<%= GetClientMessages() %>
<script type="text/javascript" language="JavaScript">
<%= GetCreateScript() %>
</script>
</head>
<body>
<table width="100%" cellspacing="0" cellpadding="0">
<tr>
<td><input id="findValue" type="text" maxlength="100"> <%= GetSearchButton() %></td>
</tr>
<tr>
<td>
<table id="crmGrid" width="100%" cellspacing="0" cellpadding="0">
<%= GetGridBar() %>
<%= GetGridDataBody() %>
<%= GetGridStatusBar() %>
</table>
</td>
</tr>
</table>
<table width="100%" cellspacing="0" cellpadding="0">
<%= GetPropertyAndNewButton() %>
<%= GetFooter() %>
</table>
<%= GetGridParams() %>
<%= GetGridProps() %>
</body>
</html>
