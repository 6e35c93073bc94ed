using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Tests.Engine;
using Selnotec.Tests.WebUI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.UI.Portal;

namespace Selnotec.Tests.Portal {
	/// <summary>
	/// The portal (show.aspx) for the seeded administrator, who reviews the engine's test process. The
	/// licence check refuses here: each job runs, then its output gives way to the licence page; the
	/// queries that test the licence are refused.
	/// </summary>
	[TestFixture]
	public class PortalTests {
		private const string Token = "6f1c2a4e-8b3d-4e5f-9a7b-1c2d3e4f5a6b";
		private EngineTestProcess process;
		private WorkflowsManager engine;
		private WorkflowUserIdentity requester;
		private WebSite site;
		private string pickup;

		[OneTimeSetUp]
		public void Start() {
			process = new EngineTestProcess();
			process.Load();
			process.Db.ExecuteNonQuery("UPDATE WFPARTICIPANT_MAPTO SET ID_USER=1 WHERE ID_USER=@ID_USER", new Hashtable { { "@ID_USER", process.ReviewerId } });
			engine = new WorkflowsManager(process.Settings);
			requester = new WorkflowUserIdentity(process.UserId, process.Db);
			pickup = Path.Combine(process.SitePath, "portal-pickup");
			Directory.CreateDirectory(pickup);
			site = new WebSite(config => config
					.Replace("<add key=\"ApplicationSmtpDeliveryMethod\" value=\"SmtpServer\" />", "<add key=\"ApplicationSmtpDeliveryMethod\" value=\"PickupDirectory\" />")
					.Replace("<add key=\"ApplicationSmtpPickupDirectory\" value=\"\" />", "<add key=\"ApplicationSmtpPickupDirectory\" value=\"" + pickup + "\" />"),
				typeof(PageController), typeof(ForgotPasswordController));
		}

		[OneTimeTearDown]
		public void Stop() {
			site.Delete();
			Directory.Delete(process.SitePath, true);
		}

		/// <summary>A request whose SUBMIT is done: its REVIEW waits for the administrator.</summary>
		private int Submitted() {
			int requestId = engine.CreateRequest(process.ProcessId, requester, requester);
			int actionId = Action(requestId, "SUBMIT");
			engine.StartAction(requestId, actionId, requester);
			engine.CompleteAction(requestId, actionId, requester);
			return requestId;
		}

		private int Action(int requestId, string name) {
			return DataAccess.GetInt32FieldValue(engine.GetAction(requestId, name), "ID_ACTIVITY_INST");
		}

		private object Scalar(string sql, params object[] values) {
			var parameters = new Hashtable();
			for (int i = 0; i < values.Length; i++) parameters["@P" + i] = values[i];
			return process.Db.ExecuteScalar(sql, parameters);
		}

		private WebSite.Response Show(params string[] fields) {
			var form = new Dictionary<string, string> { { "WFGEN_CSRF_TOKEN", Token } };
			for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
			WebSite.Response response = site.Post("PageController.aspx", form, "WFGEN_CSRF_TOKEN=" + Token + "; WFGEN_DATELASTVISIT=2020-01-01T00:00:00");
			Assert.That(response.Status, Is.EqualTo(200), response.Text);
			return response;
		}

		private static void AssertLicencePage(WebSite.Response response) {
			StringAssert.EndsWith("</html>\n", response.Text);
			StringAssert.Contains("<body class=\"Error\">", response.Text);
		}

		[TestCase("PROCESS_LIST")]
		[TestCase("PROCESS_INSTANCE_REQUESTED_LIST")]
		[TestCase("PROCESS_INSTANCE_FORM")]
		[TestCase("ACTIVITY_INSTANCE_LIST")]
		[TestCase("ACTIVITY_INSTANCE_FORM")]
		[TestCase("ADVANCED_SEARCH_FORM")]
		[TestCase("CUSTOM_VIEWS_LIST")]
		[TestCase("SHOW_COMMENTS_LIST")]
		[TestCase("DELEGATE_LIST")]
		[TestCase("STATISTICS")]
		public void ScreenRunsThenGivesWayToTheLicencePage(string query) {
			int requestId = Submitted();
			WebSite.Response response = Show("QUERY", query, "ID_PROCESS_INST", requestId.ToString(), "ID_ACTIVITY_INST", Action(requestId, "REVIEW").ToString());
			AssertLicencePage(response);
		}
	}
}
