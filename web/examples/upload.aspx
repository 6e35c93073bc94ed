<%@ Page Language="C#" AutoEventWireup="true" EnableSessionState="True" %>
<%@ Assembly Name="Prexens.Web.Handlers" %>
<%@ Register Assembly="DalviVio.My.Web.Handlers" Namespace="DalviVio.My.Web.Handlers" TagPrefix="wfg" %>
<script runat="server">
	// Example of the workflow upload control: the session holds the workflow form's WFGEN_* values
	// (as the portal sets them), the form posts WFGEN_LANG; the control adds the session values as
	// hidden inputs and writes them, with the posted ones, into the upload query string.
	void Page_Load(object sender, EventArgs e)
	{
		Session["WFGEN_INSTANCE_PATH"] = "C:\\Data\\Instances\\1234";
		Session["WFGEN_REPLY_TO"] = "http://127.0.0.1/show.aspx?QUERY=REPLY&ID=1234";
		Session["WFGEN_STORAGE_PATH"] = "C:\\Data\\Files\\été";
	}
</script>
<html>
<head><title>Workflow upload control</title></head>
<body>
	<form method="post" enctype="multipart/form-data" runat="server">
		<input type="file" name="File1" />
		<input type="text" name="WFGEN_LANG" value="fr-CA" />
		<input type="submit" value="Upload" />
		<wfg:WorkflowUploadScriptManager ID="Upload1" runat="server" />
	</form>
	<p>Query string received: <%= Server.HtmlEncode(Request.Url.Query) %></p>
	<p>Hidden inputs received: <%= Server.HtmlEncode(string.Join(", ", Array.FindAll(Request.Form.AllKeys, k => k != null && k.StartsWith("WFGEN_")))) %></p>
</body>
</html>
