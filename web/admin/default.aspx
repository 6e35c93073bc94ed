<%@ Page Language="C#" AutoEventWireup="false" Inherits="Selnotec.Workflow.Web.UI.Administration.PageController" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="refresh" content="0;url=show.aspx?QUERY=CONTEXT" />
<title></title>
</head>
<body>
<a href="show.aspx?QUERY=CONTEXT">show.aspx?QUERY=CONTEXT</a>
</body>
</html>
