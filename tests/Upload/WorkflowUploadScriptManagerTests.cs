using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using DalviVio.My.Web.Handlers;
using NUnit.Framework;

namespace Selnotec.Tests.Upload {
	[TestFixture]
	public class WorkflowUploadScriptManagerTests {
		/// <summary>The control's output on a page whose request has this query string.</summary>
		private static string Render(string query) {
			Page page = new Page();
			StringWriter output = new StringWriter();
			HttpContext context = new HttpContext(new HttpRequest("form.aspx", "http://localhost/form.aspx", query), new HttpResponse(output));
			SessionStateItemCollection items = new SessionStateItemCollection();
			SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", items, null, 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			items["WFGEN_INSTANCE_PATH"] = @"C:\Data\1";
			items["WFGEN_LANG"] = "fr-CA";
			HttpContext.Current = context;
			try {
				WorkflowUploadScriptManager control = new WorkflowUploadScriptManager { ID = "Upload1", ClientIDMode = ClientIDMode.Static };
				page.Controls.Add(control);
				// The page's own context, as its request processing sets it (no hosted site here).
				typeof(Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { context });
				control.RenderControl(new HtmlTextWriter(output));
			} finally {
				HttpContext.Current = null;
			}

			return output.ToString();
		}

		[Test]
		public void OutputCarriesTheSessionWorkflowValuesEncoded() {
			string rendered = Render("ID=7");
			Assert.That(rendered, Does.Contain("input1.setAttribute('value', 'C\\u003a\\u005cData\\u005c1')"));
			Assert.That(rendered, Does.Contain("input4.setAttribute('value', 'fr\\u002dCA')"));
			Assert.That(rendered, Does.Contain("?ID=7&WFGEN_INSTANCE_PATH=C%3a%5cData%5c1&WFGEN_LANG=fr-CA"));
		}

		[Test]
		public void UploadUrlAfterAPostKeepsItsQueryEncoded() {
			// The post went to the upload URL, whose WFGEN_REPLY_TO is itself a URL with a query.
			string rendered = Render("ID=7&WFGEN_REPLY_TO=%2fshow.aspx%3fQUERY%3dREPLY%26ID%3d1");
			Assert.That(rendered, Does.Contain("?ID=7&WFGEN_REPLY_TO=%2fshow.aspx%3fQUERY%3dREPLY%26ID%3d1&WFGEN_INSTANCE_PATH="));
		}
	}
}
