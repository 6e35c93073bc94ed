/*
 * Drives the workflow portal through a hosted test site as the seeded administrator, user 1, and
 * checks each query's effect on the database and what reaches the response. The one-time setup
 * loads the engine test process and gives its reviewer's participant mappings to user 1. It also
 * files the process in a new folder and starts a site whose mail is written to a pickup folder.
 * The fixture's process, engine and site are shared by every test and are not reset between them,
 * so requests, views and favourites pile up over a run. Most tests call Submitted to get a request
 * whose REVIEW is open, post a query through Show, then read the outcome back through Scalar or
 * the engine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DalviVio.My.Data;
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
		/// <summary>
		/// Show sends this same value both as the WFGEN_CSRF_TOKEN form field and as the
		/// WFGEN_CSRF_TOKEN cookie.
		/// </summary>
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
			// Every mapping of the reviewer now points to user 1, so the REVIEW action of each
			// request lands with the administrator.
			process.Db.ExecuteNonQuery("UPDATE WFPARTICIPANT_MAPTO SET ID_USER=1 WHERE ID_USER=@ID_USER", new Hashtable { { "@ID_USER", process.ReviewerId } });
			// The process in a folder of its own: the statistics form lists the folders.
			process.Db.ExecuteNonQuery("INSERT INTO WFFOLDER (ID_FOLDER, NAME) SELECT COALESCE(MAX(ID_FOLDER), 0) + 1, 'PORTAL_TEST' FROM WFFOLDER", new Hashtable());
			// The insert above took MAX+1, so MAX(ID_FOLDER) here is the folder just added; the
			// two statements must stay in this order.
			process.Db.ExecuteNonQuery("UPDATE WFPROCESS SET ID_FOLDER=(SELECT MAX(ID_FOLDER) FROM WFFOLDER) WHERE ID_PROCESS=@ID_PROCESS", new Hashtable { { "@ID_PROCESS", process.ProcessId } });
			engine = new WorkflowsManager(process.Settings);
			requester = new WorkflowUserIdentity(process.UserId, process.Db);
			// The pickup folder sits under the process's site path, so deleting that path in Stop
			// also removes it.
			pickup = Path.Combine(process.SitePath, "portal-pickup");
			Directory.CreateDirectory(pickup);
			// The config edits switch mail from the SMTP server to the pickup folder; each Replace
			// changes nothing unless the config holds that exact element text.
			site = new WebSite(config => config
					.Replace("<add key=\"ApplicationSmtpDeliveryMethod\" value=\"SmtpServer\" />", "<add key=\"ApplicationSmtpDeliveryMethod\" value=\"PickupDirectory\" />")
					.Replace("<add key=\"ApplicationSmtpPickupDirectory\" value=\"\" />", "<add key=\"ApplicationSmtpPickupDirectory\" value=\"" + pickup + "\" />"),
				typeof(PageController), typeof(ForgotPasswordController), typeof(PortalBehindTheLicence));
		}

		[OneTimeTearDown]
		public void Stop() {
			// The site goes first, then the whole process folder, pickup mail included.
			site.Delete();
			Directory.Delete(process.SitePath, true);
		}

		/// <summary>A request whose SUBMIT is done (by the given engine, else the test's): its REVIEW waits for the administrator.</summary>
		private int Submitted(WorkflowsManager by = null) {
			by = by ?? engine;
			// The request is created by the given engine, but Action always reads through the
			// test's engine.
			int requestId = by.CreateRequest(process.ProcessId, requester, requester);
			int actionId = Action(requestId, "SUBMIT");
			by.StartAction(requestId, actionId, requester);
			by.CompleteAction(requestId, actionId, requester);
			return requestId;
		}

		/// <summary>The decoded body of a mail of a pickup folder.</summary>
		private static string MailBody(string mail) {
			// The body starts after the first blank line, which ends the headers; the CR and LF
			// kept at its start are whitespace, which Convert.FromBase64String skips.
			return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\r\n\r\n", StringComparison.Ordinal))));
		}

		private int Action(int requestId, string name) {
			// Returns the ID_ACTIVITY_INST of the action with that name in the request.
			return DataAccess.GetInt32FieldValue(engine.GetAction(requestId, name), "ID_ACTIVITY_INST");
		}

		private object Scalar(string sql, params object[] values) {
			var parameters = new Hashtable();
			// Values bind by position, so Scalar(sql, requestId, reviewId) sets @P0 to requestId
			// and @P1 to reviewId; it also runs UPDATEs, whose result is ignored.
			for (int i = 0; i < values.Length; i++) parameters["@P" + i] = values[i];
			return process.Db.ExecuteScalar(sql, parameters);
		}

		private WebSite.Response Show(params string[] fields) {
			var form = new Dictionary<string, string> { { "WFGEN_CSRF_TOKEN", Token } };
			// Fields go in name, value pairs: an odd count throws on fields[i + 1], and a later
			// pair overrides an earlier one with the same name.
			for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
			WebSite.Response response = site.Post("PageController.aspx", form, "WFGEN_CSRF_TOKEN=" + Token + "; WFGEN_DATELASTVISIT=2020-01-01T00:00:00");
			// The response text is the failure message, so a server error shows its page.
			Assert.That(response.Status, Is.EqualTo(200), response.Text);
			return response;
		}

		private static void AssertLicencePage(WebSite.Response response) {
			// The text must end with the licence page's closing tag, so the licence page must be
			// the last thing written.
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
			// Each query gets a new request with its open REVIEW action, and only the licence page
			// that ends the response is checked.
			WebSite.Response response = Show("QUERY", query, "ID_PROCESS_INST", requestId.ToString(), "ID_ACTIVITY_INST", Action(requestId, "REVIEW").ToString());
			AssertLicencePage(response);
		}

		[Test]
		public void ActionOfTheListIsStartedAndCompleted() {
			int requestId = Submitted();
			int reviewId = Action(requestId, "REVIEW");

			// START-COMPLETE starts and completes the action in one post, and the database keeps
			// this even though the page gives way to the licence.
			AssertLicencePage(Show("QUERY", "ACTIVITY_INSTANCE_ACTION", "ID_PROCESS_INST", requestId.ToString(), "ID_ACTIVITY_INST", reviewId.ToString(), "DOACTION", "START-COMPLETE"));

			Assert.That(Scalar("SELECT ID_STATE FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@P0 AND ID_ACTIVITY_INST=@P1", requestId, reviewId), Is.EqualTo("closed"));
			// REVIEW is the last action here, so completing it closes the whole request.
			Assert.That(engine.GetRequestState(requestId), Is.EqualTo("closed"));
		}

		[Test]
		public void EFormPostCompletesTheActionWithTheFormsValues() {
			// A process of its own whose SUBMIT is the administrator's e-form, returning AMOUNT and its data file.
			var eform = new EngineTestProcess();
			eform.Load();
			var admin = new WorkflowUserIdentity(1, eform.Db);
			var ids = new Hashtable { { "@ID_USER", eform.UserId }, { "@ID_PROCESS", eform.ProcessId } };
			eform.Db.ExecuteNonQuery("UPDATE WFPARTICIPANT_MAPTO SET ID_USER=1 WHERE ID_USER=@ID_USER", ids);
			// Turns the process's first activity into an EFORMASPX application activity.
			eform.Db.ExecuteNonQuery("UPDATE WFACTIVITY SET ID_ACTIVITY_TYPE='APPLICATION', ID_APPLICATION=(SELECT ID_APPLICATION FROM WFAPPLICATION WHERE NAME='EFORMASPX') WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=1", ids);
			// SUBMIT returns AMOUNT and exchanges FORM_DATA, a FILE data, both ways.
			eform.Param(EngineTestProcess.Submit, "AMOUNT", "OUT", eform.AmountId);
			eform.Param(EngineTestProcess.Submit, "FORM_DATA", "INOUT", eform.Data("FORM_DATA", "FILE"));
			int requestId = engine.CreateRequest(eform.ProcessId, admin, admin);
			int submitId = Action(requestId, "SUBMIT");
			engine.StartAction(requestId, submitId, admin);
			// The work folder as ShowForm makes it for the action (APPLICATION_START gives way to the licence), with the form's values in dataOUT.xml.
			string folder = EFormAspxHelper.EFormPath(null, requestId, submitId, site.PhysicalPath + "/App_Data\\Files\\EFormAspx", true);
			new ContextParameters(engine.GetActionContext(requestId, submitId, admin).GetXml()).Save(folder + "\\context.xml");
			File.WriteAllText(folder + "\\session.xml", "<Session><Path>" + folder + "</Path><ReplyTo /><Lang>en-US</Lang><EncType /><ParamsXPath>NewDataSet/Table1</ParamsXPath>"
				+ "<FilterProcessId>-1</FilterProcessId><IdUserDelegator>-1</IdUserDelegator><BackUrlSubmit /><BackTargetSubmit /></Session>");
			// The 42.5 written here is the value the request context must hold afterwards.
			File.WriteAllText(folder + "\\dataOUT.xml", "<NewDataSet><Table1><AMOUNT>42.5</AMOUNT></Table1></NewDataSet>");

			// The response is not checked; the result is read back from the database and the
			// request context.
			Show("QUERY", "EFORMASPX_DO_FORM", "FOLDER_PATH", folder, "WFGEN_ID_PROCESS_INST", requestId.ToString(), "WFGEN_ID_ACTIVITY_INST", submitId.ToString());

			Assert.That(Scalar("SELECT ID_STATE FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@P0 AND ID_ACTIVITY_INST=@P1", requestId, submitId), Is.EqualTo("closed"));
			Assert.That(new ContextParameters(engine.GetRequestContext(requestId).GetXml())["AMOUNT"].Value, Is.EqualTo(42.5));
			// SUBMIT closing moves the request on to an open REVIEW.
			Assert.That(engine.GetAction(requestId, "REVIEW")["ID_STATE"], Is.EqualTo("open"));
			Directory.Delete(eform.SitePath, true);
		}

		[Test]
		public void NotificationLinkOpensTheActionInThePortalsMainFrame() {
			// The engine with the site's settings, mailing into a folder of its own.
			var settings = new Settings(Path.Combine(site.PhysicalPath, "web.config")) { EngineNotificationEnabled = true, ApplicationSmtpPickupDirectory = Path.Combine(pickup, "notifications") };
			Directory.CreateDirectory(settings.ApplicationSmtpPickupDirectory);
			// This engine, built with notifications turned on, sends the REVIEW notification when
			// SUBMIT completes; Single below requires exactly one mail.
			int requestId = Submitted(new WorkflowsManager(settings));
			int reviewId = Action(requestId, "REVIEW");

			string body = MailBody(File.ReadAllText(Directory.GetFiles(settings.ApplicationSmtpPickupDirectory, "*.eml").Single()));
			// Picks the one body line that is a link naming an action.
			string link = body.Split('\n').Single(line => line.StartsWith("http") && line.Contains("ID_ACTIVITY_INST="));
			StringAssert.StartsWith("http://127.0.0.1:8080/show.aspx?QUERY=CONTEXT&NO_REDIR=Y&ID_PROCESS_INST=" + requestId + "&ID_ACTIVITY_INST=" + reviewId + "&REQUEST_QUERY=", link);

			// The link's query string goes to PortalBehindTheLicence, so the frameset written
			// before the licence page stays in the response.
			WebSite.Response response = site.Get("PortalBehindTheLicence.aspx", link.Substring(link.IndexOf('?') + 1));

			StringAssert.Contains("<frameset rows=\"68,*,20\"", response.Text);
			// The main frame must open the notified REVIEW action.
			StringAssert.IsMatch("<frame src=\"[^\"]*ID_ACTIVITY_INST=" + reviewId + "[^\"]*\" [^>]* name=\"WFGEN_MAIN\">", response.Text);
			AssertLicencePage(response);
		}

		[Test]
		public void AdvancedSearchFindsTheActionBeforeTheLicencePage() {
			int requestId = Submitted();

			WebSite.Response response = Show("QUERY", "ADVANCED_SEARCH_LIST", "TYPE", "2", "ADVANCED_GRID_MODE", "Y", "ID_PROCESS_INST", requestId.ToString());

			// The one action found is opened at once.
			StringAssert.Contains("editActivity(" + requestId + ", " + Action(requestId, "REVIEW") + ");", response.Text);
			AssertLicencePage(response);
		}

		[Test]
		public void AdvancedSearchGridNamesTheProcessBeforeTheLicencePage() {
			Submitted();

			WebSite.Response response = Show("QUERY", "ADVANCED_SEARCH_LIST", "TYPE", "2", "ADVANCED_GRID_MODE", "Y", "FILTER_PROCESSID", process.ProcessId.ToString());

			// Every row found belongs to one process, whose name the grid data carries.
			StringAssert.Contains("\"monoProcess\":\"Engine test\"", response.Text);
			AssertLicencePage(response);
		}

		[TestCase("ADVANCED_SEARCH_FORM")]
		[TestCase("MANAGE_INSTANCE_FORM")]
		public void SearchFormOfTheProcessRunsThenGivesWayToTheLicencePage(string query) {
			AssertLicencePage(Show("QUERY", query, "FILTER_PROCESSID", process.ProcessId.ToString()));
		}

		[Test]
		public void StatisticsReportCountsTheProcessBeforeTheLicencePage() {
			Submitted();

			WebSite.Response response = Show("QUERY", "ACTIVITY_REPORTS", "FILTER_PROCESSID", process.ProcessId.ToString());

			// The report labels the process with its code, ENGINE_TEST_ followed by its id.
			StringAssert.Contains("<span class=\"Label\"> (ENGINE_TEST_" + process.ProcessId + ")</span>", response.Text);
			AssertLicencePage(response);
		}

		[Test]
		public void GraphicalFollowUpShowsTheActionsDueDate() {
			int requestId = Submitted();
			// A due date far ahead, whose year the page must show as dateMin.
			Scalar("UPDATE WFACTIVITY_INST SET DATE_LIMIT='2031-05-17 12:00:00' WHERE ID_PROCESS_INST=@P0 AND ID_ACTIVITY_INST=@P1", requestId, Action(requestId, "REVIEW"));
			// An empty XPDL package gives the process a definition to draw.
			Scalar("UPDATE WFPROCESS SET XPDL_WF='<Package xmlns=\"http://www.wfmc.org/2002/XPDL1.0\" />' WHERE ID_PROCESS=@P0", process.ProcessId);

			WebSite.Response response = site.Get("PortalBehindTheLicence.aspx", "QUERY=PROCESS_WORKFLOW_GRAPHICAL_REQUEST&ID_PROCESS_INST=" + requestId + "&ID_PROCESS=" + process.ProcessId);

			StringAssert.IsMatch("dateMin : \"[^\"]*2031", response.Text);
		}

		[Test]
		public void ProcessDefinitionIsRefusedToAParticipantWithoutTheGraphicalView() {
			Scalar("UPDATE WFPROCESS SET XPDL_WF='<Package xmlns=\"http://www.wfmc.org/2002/XPDL1.0\" />' WHERE ID_PROCESS=@P0", process.ProcessId);
			// Sets the process user's password, stored through MD5Encrypt, so the request below
			// can log in as that user.
			Scalar("UPDATE USERS SET PASSWORD=@P1 WHERE ID_USER=@P0", process.UserId, Selnotec.My.Security.CryptographyHelper.MD5Encrypt("Engine-pass1"));

			// Runs as the participant engine_{id}, not as the administrator.
			WebSite.Response response = site.Get("PortalBehindTheLicence.aspx", "QUERY=XPDL_GET_FROM_DB&ID_PROCESS=" + process.ProcessId, "engine_" + process.UserId + ":Engine-pass1");

			StringAssert.DoesNotContain("<Package", response.Text);
			// Instead of the definition, the answer mentions the graphical view.
			StringAssert.Contains("graphical view", response.Text);
		}

		[Test]
		public void SearchIsSavedAsAViewWhoseNumberReachesTheClient() {
			// The saved search is the query string, Base64 encoded, with bytes from
			// Encoding.Default.
			string search = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes("QUERY=ADVANCED_SEARCH_LIST&TYPE=2&FILTER_PROCESSID=" + process.ProcessId));

			WebSite.Response response = Show("QUERY", "SEARCH_VIEW_SAVE", "ORIGINAL_QUERY", "ADVANCED_SEARCH_LIST", "VIEW_DESCRIPTION", "Reviews " + process.ProcessId, "PORTAL", "Y", "REQUEST_PARAMS", search);

			// The description holds the process id, which picks out this view among those left by
			// earlier runs of the test.
			DataRow view = process.Db.ExecuteQuery("SELECT * FROM USERS_VIEWS WHERE ID_USER=1 AND DESCRIPTION=@P0", new Hashtable { { "@P0", "Reviews " + process.ProcessId } }, "USERS_VIEWS").Tables[0].Rows[0];
			// The whole response is the new view's number.
			Assert.That(response.Text.Trim(), Is.EqualTo(view["NUM_VIEW"].ToString()));
			Assert.That(view["QUERY"], Is.EqualTo("ADVANCED_SEARCH_LIST"));
			Assert.That(view["FILTER_ID_PROCESS"], Is.EqualTo(process.ProcessId));
			Assert.That(view["PORTAL"], Is.EqualTo("Y"));
		}

		[Test]
		public void CommentIsPostedOnTheRequest() {
			int requestId = Submitted();

			AssertLicencePage(Show("QUERY", "SAVE_COMMENT", "ID_PROCESS_INST", requestId.ToString(), "MESSAGE", "Looks fine"));

			// The author is user 1, the administrator who posted.
			Assert.That(Scalar("SELECT ID_USER_AUTHOR FROM WFPROCESS_INST_COMMENT WHERE ID_PROCESS_INST=@P0 AND MESSAGE=@P1", requestId, "Looks fine"), Is.EqualTo(1));
		}

		[Test]
		public void FavouriteProcessIsStored() {
			AssertLicencePage(Show("QUERY", "INSERT_FAVORITE_INTO_DB", "IS_VIEW", "false", "ID_USER_FAVORITE", "1", "ID_PROCESS", process.ProcessId.ToString()));

			// COUNT(*) comes back as 1, so the favourite is stored once.
			Assert.That(Scalar("SELECT COUNT(*) FROM USERS_FAVORITES WHERE ID_USER_FAVORITE=1 AND ID_PROCESS=@P0", process.ProcessId), Is.EqualTo(1));
		}

		[Test]
		public void DelegationIsRefusedByTheLicence() {
			AssertLicencePage(Show("QUERY", "DELEGATE_SAVE", "ID_USER_DELEGATE", process.UserId.ToString()));

			// The refused post leaves user 1 with no delegation.
			Assert.That(Scalar("SELECT COUNT(*) FROM WFDELEGATE WHERE ID_USER=1"), Is.EqualTo(0));
		}

		[Test]
		public void RequestCancellationIsRefusedByTheLicence() {
			int requestId = Submitted();

			AssertLicencePage(Show("QUERY", "PROCESS_INSTANCE_CANCEL", "ID_PROCESS_INST", requestId.ToString(), "ACTION", "CANCEL", "SUPERUSER", "Y"));

			// Even as a superuser the cancellation leaves the request open.
			Assert.That(engine.GetRequestState(requestId), Is.EqualTo("open"));
		}

		[Test]
		public void NewRequestIsRefusedByTheLicence() {
			// Other tests create requests in this process, so the count is compared with its own
			// value before the post.
			object before = Scalar("SELECT COUNT(*) FROM WFPROCESS_INST WHERE ID_PROCESS=@P0", process.ProcessId);

			AssertLicencePage(Show("QUERY", "PROCESS_START", "ID_PROCESS", process.ProcessId.ToString()));

			Assert.That(Scalar("SELECT COUNT(*) FROM WFPROCESS_INST WHERE ID_PROCESS=@P0", process.ProcessId), Is.EqualTo(before));
		}

		[Test]
		public void ForgottenPasswordSendsTheResetLinkByMail() {
			// The id is derived from the process user's id, for a user inserted only by this test.
			int userId = process.UserId + 10;
			process.Db.ExecuteNonQuery("INSERT INTO USERS (ID_USER, ID_DIRECTORY, USERNAME, FIRSTNAME, LASTNAME, EMAIL, ACTIVE, ARCHIVE, LANGUAGE) VALUES (@P0, 2, @P1, 'Forgetful', 'User', @P2, 'Y', 'N', 'en')",
				new Hashtable { { "@P0", userId }, { "@P1", "forgetful_" + userId }, { "@P2", "forgetful" + userId + "@example.test" } });

			// This controller is posted without the CSRF token or cookie that Show adds.
			WebSite.Response response = site.Post("ForgotPasswordController.aspx", new Dictionary<string, string> { { "QUERY", "SEND_REQUEST_RESET" }, { "RESET_EMAIL", "forgetful" + userId + "@example.test" } });

			Assert.That(response.Status, Is.EqualTo(200), response.Text);
			// The reset stores a token on the user's row, and the mailed link must carry that
			// token.
			string token = Convert.ToString(Scalar("SELECT RESETPWD_TOKEN FROM USERS WHERE ID_USER=@P0", userId));
			Assert.That(token, Is.Not.Empty);
			// GetFiles reads only the top of the pickup folder, so the notification mail kept in
			// its subfolder is not counted.
			string mail = File.ReadAllText(Directory.GetFiles(pickup, "*.eml").Single());
			StringAssert.Contains("To: \"Forgetful User\" <forgetful" + userId + "@example.test>", mail);
			StringAssert.Contains("/forgotpassword.aspx?QUERY=RESET&TOKEN=" + token, MailBody(mail));
		}
	}

	/// <summary>The portal page with what it writes sent before the licence page clears the response, so a test sees the page behind it.</summary>
	public class PortalBehindTheLicence : PageController {
		/// <summary>
		/// Once flushed, the output written so far has left the buffer, so clearing the response
		/// for the licence page cannot remove it.
		/// </summary>
		protected override void Render(System.Web.UI.HtmlTextWriter writer) {
			Response.Flush();
			base.Render(writer);
		}
	}
}
