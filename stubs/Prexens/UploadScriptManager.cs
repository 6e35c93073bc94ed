// Stand-in for the Prexens upload control (Prexens.Web.Handlers.UploadScriptManager), which no
// registry serves. It holds only the members the workflow upload control
// (DalviVio.My.Web.Handlers.WorkflowUploadScriptManager) overrides and calls: a plain control
// that adds no upload statement of its own, passes on the page's query string, and renders a script
// that runs the upload statement when the first form of the page is posted and posts it to the page
// itself with the upload query string.
using System.Web;
using System.Web.UI;

namespace Prexens.Web.Handlers
{
	public class UploadScriptManager : Control
	{
		/// <summary>
		/// Script run when an upload starts; the plain control has none.
		/// </summary>
		protected virtual string RegisterOnUploadStatement()
		{
			return string.Empty;
		}

		/// <summary>
		/// Query string of the upload request: "?" followed by the page's own query string, encoded as it came.
		/// </summary>
		protected virtual string formatQueryString()
		{
			int query = this.Page.Request.RawUrl.IndexOf('?');
			return "?" + (query < 0 ? string.Empty : this.Page.Request.RawUrl.Substring(query + 1));
		}

		/// <summary>
		/// Writes the upload script: on submit of the first form, the upload statement runs and the
		/// form is posted to the page's path followed by the upload query string.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<script type=\"text/javascript\">\r\nfunction " + this.ClientID + "_OnUpload() {\r\n" + this.RegisterOnUploadStatement()
				+ "\r\ndocument.forms[0].action = '" + HttpUtility.JavaScriptStringEncode(this.Page.Request.Path + this.formatQueryString()) + "';\r\n}\r\n"
				+ "document.forms[0].addEventListener('submit', " + this.ClientID + "_OnUpload);\r\n</script>");
		}
	}
}
