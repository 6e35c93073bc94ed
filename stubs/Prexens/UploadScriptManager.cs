// Stand-in for the Prexens upload control (Prexens.Web.Handlers.UploadScriptManager), which no
// registry serves. It holds only the members the workflow upload control
// (DalviVio.My.Web.Handlers.WorkflowUploadScriptManager) overrides and calls: a plain control
// that adds no upload script of its own and passes on the page's query string.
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
		/// Query string of the upload request: "?" followed by the page's own query string.
		/// </summary>
		protected virtual string formatQueryString()
		{
			return "?" + this.Page.Request.QueryString;
		}
	}
}
