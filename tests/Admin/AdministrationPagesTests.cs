/*
 * Drives the administration page of a test web site with form posts and queries, as the
 * administrator and as a folder manager, then checks what a request left in the database or what
 * the page wrote. StartSite builds one site and design context for the whole fixture, with two
 * directory synchronization prefixes set, and copies the admin pages into it; StopSite deletes the
 * site. Post and Upload send a form with the Token cookie and expect a 200 answer showing the
 * licence check. Recorded asks RecordedAdminPage.aspx instead and reads back recorded.html, which
 * holds what the page wrote before the licence page took over. AsFolderManager asks as a folder
 * manager with Basic credentials, and Count runs scalar SQL with positional parameters. Names
 * carry the fixture's suffix so they don't clash with rows left by earlier runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Tests.Configuration;
using Selnotec.Tests.Design;
using Selnotec.Tests.WebUI;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Tests.Admin {
	/// <summary>
	/// The administration page keeping a copy of what a job writes (recorded.html in the site's folder),
	/// as the licence page then replaces the response.
	/// </summary>
	public class RecordedAdminPage : Selnotec.Workflow.Web.UI.Administration.PageController {
		/// <summary>
		/// Filled by the CopyWriter set in OnInit and saved to disk in Render.
		/// </summary>
		private readonly StringBuilder written = new StringBuilder();

		protected override void OnInit(EventArgs e) {
			// Swapped before base.OnInit, so the copy covers everything the page writes from its
			// own init onward.
			Response.Output = new RecordedConfigPage.CopyWriter(Response.Output, written);
			// a request without cookies (as a folder manager) gives its token in the query, for the cookie too
			if (Request.QueryString["WFGEN_CSRF_TOKEN"] != null) Request.Cookies.Set(new HttpCookie("WFGEN_CSRF_TOKEN", Request.QueryString["WFGEN_CSRF_TOKEN"]));
			// Runs after the writer and the cookie are in place, so the base page's init already
			// sees both.
			base.OnInit(e);
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer) {
			// Saves the copy before base.Render, so the file holds what was written before the
			// licence page replaced the response; each request overwrites the file, so Recorded
			// always reads the latest one.
			File.WriteAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "recorded.html"), written.ToString());
			base.Render(writer);
		}
	}

	/// <summary>
	/// The administration (016 PageController, admin/show.aspx) for the seeded administrator. The licence
	/// stand-in refuses, so every page ends on the unlock page: the tests read what a save left in the database,
	/// or what a page wrote before (RecordedAdminPage).
	/// </summary>
	[TestFixture]
	public class AdministrationPagesTests {
		/// <summary>
		/// Relative to the site root; the tests that use Post and Upload all go through this page.
		/// </summary>
		private const string Page = "admin/show.aspx";
		private WebSite site;
		private DesignTestContext context;
		/// <summary>
		/// The first 8 hex digits of a new GUID in upper case, e.g. "3F2A9C1B"; added to the names
		/// of created rows so that each fixture's rows can be found by name alone.
		/// </summary>
		private readonly string suffix = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();

		[OneTimeSetUp]
		public void StartSite() {
			// Supplies the database, the administrator identity, the folder, group, member and
			// settings used by all the tests.
			context = new DesignTestContext();
			// the text files name the related user and group columns USER_login and GROUP_name
			site = new WebSite(config => config.Replace("\"DirectorySynchronizationTextGroupPrefix\" value=\"\"", "\"DirectorySynchronizationTextGroupPrefix\" value=\"GROUP_\"")
				.Replace("\"DirectorySynchronizationTextUserPrefix\" value=\"\"", "\"DirectorySynchronizationTextUserPrefix\" value=\"USER_\""), typeof(RecordedAdminPage));
			// The web folder two levels above the test binaries, next to the db folder read by the
			// directory test.
			string web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web"));
			// File.Copy is called without overwrite, so it throws if the site's admin folder
			// already holds a page of the same name.
			Directory.CreateDirectory(Path.Combine(site.PhysicalPath, "admin"));
			foreach (string page in Directory.GetFiles(Path.Combine(web, "admin"), "*.aspx"))
				File.Copy(page, Path.Combine(site.PhysicalPath, "admin", Path.GetFileName(page)));
		}

		[OneTimeTearDown]
		public void StopSite() {
			// Removes the site once all tests of the fixture have run.
			site.Delete();
		}

		/// <summary>
		/// A plain form post: Upload with no file.
		/// </summary>
		private WebSite.Response Post(params string[] fields) => Upload(null, fields);

		/// <summary>
		/// Fields come as name, value pairs, e.g. ("QUERY", "USER_SAVE", "ID_USER", "-1") gives
		/// QUERY=USER_SAVE and ID_USER=-1; a repeated name keeps its last value, and an odd count
		/// throws on the missing value.
		/// </summary>
		private WebSite.Response Upload((string, string, string)? file, params string[] fields) {
			var form = new Dictionary<string, string>();
			for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
			// The optional file is (field name, file name, content); only the cookie carries the
			// token here, while some tests also post it as a form field.
			WebSite.Response response = site.Post(Page, form, "WFGEN_CSRF_TOKEN=" + Token, file);
			Assert.That(response.Status, Is.EqualTo(200), response.Text);
			// Every post is expected to end on the licence page, which is why the tests judge a
			// save only by the rows it left.
			StringAssert.Contains("License Check", response.Text);
			return response;
		}

		/// <summary>
		/// One value for the whole run, sent as the WFGEN_CSRF_TOKEN cookie and, where a test posts
		/// or queries it, as the field of the same name, so both sides match.
		/// </summary>
		private static readonly string Token = Guid.NewGuid().ToString();

		/// <summary>What the recording page wrote for a job before the licence page replaced it.</summary>
		private string Recorded(params string[] fields) {
			var form = new Dictionary<string, string>();
			for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
			// Besides the token, sends a last-visit cookie with a fixed value.
			WebSite.Response response = site.Post("RecordedAdminPage.aspx", form, "WFGEN_CSRF_TOKEN=" + Token + "; WFGEN_DATELASTVISIT=2020-01-01T00:00:00");
			Assert.That(response.Status, Is.EqualTo(200), response.Text);
			StringAssert.Contains("License Check", response.Text);
			// Reads what the recording page saved during this request.
			return File.ReadAllText(Path.Combine(site.PhysicalPath, "recorded.html"));
		}

		/// <summary>A process of the test folder with a built-in form (a FILE data with a default file).</summary>
		private int ProcessWithForm(string name) {
			var definitions = new ProcessDefinitionsManager(context.Db);
			// isBuiltInForm is passed as false; the suffix keeps each caller's process name
			// unique, e.g. "ADM_DATA_3F2A9C1B".
			int processId = definitions.CreateProcess(new Hashtable { { "name", name + "_" + suffix }, { "description", "Admin pages" }, { "isBuiltInForm", false } },
				context.Admin, null, context.FolderId, context.Settings);
			// Adds the FILE data FORM_HTML, whose default file is a minimal HTML document with one
			// empty form; tests later look up its ID_RELDATA and its default dataset by the
			// process id.
			definitions.CreateProcessData(processId, "FORM_HTML", "Form", "FILE", true, false, "<html><head></head><body><form></form></body></html>", "text/html", "HTML Form", "html", context.Settings);
			return processId;
		}

		/// <summary>A process with a built-in form in a folder of its own, managed by the administrator alone.</summary>
		private int ProcessOfAnotherFolder(string name) {
			// A global ROLE mapped with the id list { 1 } becomes the manager of the new folder,
			// so the folder manager used by AsFolderManager does not manage it.
			int managersId = new ParticipantsManager(context.Db).CreateGlobalParticipant(new Hashtable { { "name", name + "_" + suffix }, { "description", "Managers" }, { "type", "ROLE" } },
				context.Admin, new[] { 1 }, null, null, null, context.Settings);
			int folderId = new ProcessFoldersManager(context.Db).CreateProcessFolder(new Hashtable { { "name", name + "_" + suffix }, { "description", "Other" }, { "managerId", managersId } }, context.Admin, false);
			// The process is made in the test folder first and then moved, so it gets its FILE
			// data the same way as the folder manager's own processes.
			int processId = ProcessWithForm(name);
			context.Db.ExecuteNonQuery("UPDATE WFPROCESS SET ID_FOLDER=@P0 WHERE ID_PROCESS=@P1", new Hashtable { { "@P0", folderId }, { "@P1", processId } });
			return processId;
		}

		/// <summary>What the recording page wrote for a job asked with the test folder, by a manager of that folder who is no administrator.</summary>
		private string AsFolderManager(string query) {
			// The member user of the context acts as folder manager; its password is overwritten
			// with the MD5 form of a known text so Basic credentials can sign it in.
			string login = Convert.ToString(context.Db.ExecuteScalar("SELECT USERNAME FROM USERS WHERE ID_USER=@P0", new Hashtable { { "@P0", context.MemberId } }));
			context.Db.ExecuteNonQuery("UPDATE USERS SET PASSWORD=@P0 WHERE ID_USER=@P1",
				new Hashtable { { "@P0", Selnotec.My.Security.CryptographyHelper.MD5Encrypt("Manager-pass1") }, { "@P1", context.MemberId } });
			// ID_FOLDER is always the test folder, even when the query names a process of another
			// folder; the caller's query must not start with "&".
			WebSite.Response response = site.Get("RecordedAdminPage.aspx", query + "&ID_FOLDER=" + context.FolderId, login + ":Manager-pass1");
			// Unlike Recorded, this call does not assert the licence check, because security
			// errors are written before any of that.
			Assert.That(response.Status, Is.EqualTo(200), response.Text);
			return File.ReadAllText(Path.Combine(site.PhysicalPath, "recorded.html"));
		}

		private int Count(string sql, params object[] values) {
			var parameters = new Hashtable();
			for (int i = 0; i < values.Length; i++) parameters["@P" + i] = values[i];
			return DataAccess.GetInt32FieldValue(context.Db.ExecuteScalar(sql, parameters), 0);
		}

		[Test]
		public void DefaultPageAndFramesetOpenOnTheUnlockPage() {
			// Both the frameset and the page, asked with QUERY=CONTEXT, answer with the error body
			// styled by the admin theme.
			foreach (string page in new[] { "admin/default.aspx", Page }) {
				WebSite.Response response = site.Get(page, "QUERY=CONTEXT");
				Assert.That(response.Status, Is.EqualTo(200), response.Text);
				StringAssert.Contains("<body class=\"Error\">", response.Text);
				StringAssert.Contains("/App_Themes/Default/admin/css/", response.Text);
			}
		}

		[Test]
		public void DirectoryIsSavedAndItsSynchronizationIsRolledBackBehindTheLicenceCheck() {
			string name = "ADMTEXT_" + suffix;
			// The text directory files shipped in the db folder; their columns match the USER_ and
			// GROUP_ prefixes set in StartSite.
			string files = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "db", "textdirectory", "TEXTDIR"));
			// ID_DIRECTORY -1 asks for a new directory; this save is expected to reach the
			// database although the response is the licence page.
			Post("QUERY", "DIRECTORY_SAVE", "ID_DIRECTORY", "-1", "DIRNAME", name, "DESCRIPTION", "Text directory", "DIRTYPE", "TEXT",
				"FILE_PATH", files, "TEXT_SEPARATOR", ";", "USERS", "Y", "GROUPS", "Y", "SYNCMODEUSER", "MIRROR", "SYNCMODEGROUP", "MIRROR",
				"SYNC_FIELD_USER", "USERNAME", "SYNC_FIELD_GROUP", "GROUPNAME", "USER_DELETION_MODE", "ARCHIVE");
			int directoryId = Count("SELECT ID_DIRECTORY FROM DIRECTORY WHERE DIRNAME=@P0 AND TYPE='TEXT' AND FILE_PATH=@P1", name, files);
			// The directory row must exist; its id is asserted to be above 2.
			Assert.That(directoryId, Is.GreaterThan(2));
			// the mapping dialogs name the columns of the text files
			Post("QUERY", "MAPPING_SAVE", "DIRECTORY_ID", directoryId.ToString(), "OBJECT_TYPE", "USERS", "USERNAME", "login", "LASTNAME", "last", "FIRSTNAME", "first", "EMAIL", "mail");
			Post("QUERY", "MAPPING_SAVE", "DIRECTORY_ID", directoryId.ToString(), "OBJECT_TYPE", "GROUPS", "GROUPNAME", "name", "DESCRIPTION", "desc");

			// The synchronization runs but stops at the licence check and writes it into its log.
			Post("QUERY", "DIRECTORY_SYNCHRONIZE", "DIRECTORY_ID", directoryId.ToString());
			// Single requires exactly one log file ending with the directory's name in the synchro
			// log folder, and throws otherwise.
			string log = File.ReadAllText(Directory.GetFiles(Path.Combine(site.PhysicalPath, "App_Data", "LogFiles", "Dir", "Synchro"), "*_" + name + ".log").Single());
			Assert.That(log, Does.Contain("The license file is missing, invalid or your trial period has expired."));
			// No user of the directory was created, so the synchronization left no rows.
			Assert.That(Count("SELECT COUNT(*) FROM USERS WHERE ID_DIRECTORY=@P0", directoryId), Is.EqualTo(0));
		}

		[Test]
		public void UserGroupAndMembershipSavesAreRefusedWithoutLicence() {
			// A new user (ID_USER -1) with a password; the refused save leaves no row of that
			// name.
			Post("QUERY", "USER_SAVE", "ID_USER", "-1", "ID_DIRECTORY", "1", "ID_PROFILE", "2", "ID_TIMEZONE", "9", "USERNAME", "adm_" + suffix,
				"FIRSTNAME", "Admin", "LASTNAME", "Page", "ACTIVE", "N", "PASSWORD_SKIP", "N", "PASSWORD", "Selnotec-user1");
			Assert.That(Count("SELECT COUNT(*) FROM USERS WHERE USERNAME=@P0", "adm_" + suffix), Is.EqualTo(0));

			Post("QUERY", "GROUP_SAVE", "WFGEN_CSRF_TOKEN", Token, "ID_GROUP", "-1", "ID_DIRECTORY", "1", "GROUPNAME", "ADM_" + suffix, "DESCRIPTION", "Admin group");
			Assert.That(Count("SELECT COUNT(*) FROM GROUPS WHERE GROUPNAME=@P0", "ADM_" + suffix), Is.EqualTo(0));

			// ITEM asks to add the member to the context group; the count stays at the one
			// membership the context holds.
			Post("QUERY", "GROUP_USERS", "WFGEN_CSRF_TOKEN", Token, "ID_GROUP", context.GroupId.ToString(), "ID_DIRECTORY", "1", "SAVE_REQUEST", "Y", "ITEM", "1," + context.MemberId);
			Assert.That(Count("SELECT COUNT(*) FROM USERS_GROUPS WHERE ID_GROUP=@P0", context.GroupId), Is.EqualTo(1));
		}

		[Test]
		public void ParticipantProcessAndApplicationSavesAreRefusedAtDispatch() {
			// Participant, process definition and application saves with -1 ids each leave no row
			// of their name.
			Post("QUERY", "PARTICIPANT_SAVE", "ID_PARTICIPANT", "-1", "NAME", "ADM_ROLE_" + suffix, "DESCRIPTION", "Role", "ID_PARTICIPANT_TYPE", "ROLE");
			Assert.That(Count("SELECT COUNT(*) FROM WFPARTICIPANT WHERE NAME=@P0", "ADM_ROLE_" + suffix), Is.EqualTo(0));

			Post("QUERY", "PROCESS_DEFINITION_SAVE", "ID_PROCESS", "-1", "ID_FOLDER", context.FolderId.ToString(), "NAME", "ADM_PROCESS_" + suffix, "DESCRIPTION", "Process");
			Assert.That(Count("SELECT COUNT(*) FROM WFPROCESS WHERE NAME=@P0", "ADM_PROCESS_" + suffix), Is.EqualTo(0));

			Post("QUERY", "APPLICATION_SAVE", "ID_APPLICATION", "-1", "NAME", "ADM_APP_" + suffix, "DESCRIPTION", "Application", "ID_APP_TYPE", "WEBAPP", "URL", "http://localhost/app");
			Assert.That(Count("SELECT COUNT(*) FROM WFAPPLICATION WHERE NAME=@P0", "ADM_APP_" + suffix), Is.EqualTo(0));
		}

		[Test]
		public void ProcessDesignedThroughTheWorkflowDialogs() {
			var definitions = new ProcessDefinitionsManager(context.Db);
			// A process with one manual activity SUBMIT assigned to a local participant, built
			// directly so the dialogs have something to act on.
			int processId = definitions.CreateProcess(new Hashtable { { "name", "ADM_FLOW_" + suffix }, { "description", "Admin pages" }, { "isBuiltInForm", false } },
				context.Admin, null, context.FolderId, context.Settings);
			int participantId = new ProcessParticipantsManager(context.Db).CreateLocalProcessParticipant(
				new Hashtable { { "name", "REQUESTER" }, { "description", "Requester" }, { "type", "HUMAN" } }, context.Admin, processId, new[] { 1 }, null, null, null, context.Settings);
			context.Insert("WFACTIVITY", ("ID_PROCESS", processId), ("ID_ACTIVITY", 1), ("NAME", "SUBMIT"), ("DESCRIPTION", "submit"), ("ID_ACTIVITY_TYPE", "MANUAL"), ("ID_PARTICIPANT", participantId),
				("ID_ASSIGN_TYPE", "PUSH_AUTO_INITIATOR"), ("DISP_ORDER", 1), ("VISIBLE", "Y"));
			string process = processId.ToString();

			// data, a new activity, a transition and the XPDL import are refused at dispatch
			Post("QUERY", "PROCESS_DATA_SAVE", "ID_PROCESS", process, "ID_RELDATA", "-1", "NAME", "AMOUNT", "DESCRIPTION", "Amount", "ID_DATATYPE", "NUMERIC");
			// The data save is refused, so the process keeps no relevant data.
			Assert.That(Count("SELECT COUNT(*) FROM WFPROCESS_RELDATA WHERE ID_PROCESS=@P0", processId), Is.EqualTo(0));
			Post("QUERY", "PROCESS_WORKFLOW_SAVE", "ID_PROCESS", process, "ID_ACTIVITY", "-1", "NAME", "APPROVE", "DESCRIPTION", "approve", "ID_ACTIVITY_TYPE", "MANUAL");
			Post("QUERY", "XPDL_SAVETRANSITION", "ID_PROCESS", process, "ID_ACTIVITY_FROM", "1", "ID_ACTIVITY_TO", "1");
			// Neither the new activity nor the transition was added: SUBMIT remains the only
			// activity and no transition exists.
			Assert.That(Count("SELECT COUNT(*) FROM WFACTIVITY WHERE ID_PROCESS=@P0", processId), Is.EqualTo(1));
			Assert.That(Count("SELECT COUNT(*) FROM WFPROCESS_TRANSITION WHERE ID_PROCESS=@P0", processId), Is.EqualTo(0));

			// the activity dialog of the canvas renames the activity
			Post("QUERY", "SAVE_ACTIVITY_FROM_WORKFLOW", "ID_PROCESS", process, "NAME_ACTIVITY_FROM", "SUBMIT", "NAME_ACTIVITY_TO", "REQUEST");
			// The rename goes through, and the renamed activity has no ID_PROCESS_ASSIGN_AS set.
			Assert.That(Count("SELECT COUNT(*) FROM WFACTIVITY WHERE ID_PROCESS=@P0 AND NAME='REQUEST' AND ID_PROCESS_ASSIGN_AS IS NULL", processId), Is.EqualTo(1));

			// the export writes into the page, so the unlock page replaces it; the import makes no version
			WebSite.Response export = site.Get(Page, "QUERY=PROCESS_EXPORT_XPDL&ID_PROCESS=" + process);
			StringAssert.Contains("License Check", export.Text);
			// The XPDL is built directly by the manager, since the page's own export is replaced
			// by the licence page.
			string xpdl = (string)new ProcessXpdlManager(context.Db).ExportProcessCore(new Hashtable { { "processId", processId }, { "currentUserIdentity", context.Admin } }, context.Settings)["processDefinition"];
			Upload(("XPDL_FILE", "process.xml", xpdl), "QUERY", "PROCESS_IMPORT_XPDL", "UPLOAD", "Y", "ID_FOLDER", context.FolderId.ToString());
			// After the import the process name still has a single row, so no new version was
			// made.
			Assert.That(Count("SELECT COUNT(*) FROM WFPROCESS WHERE NAME=@P0", "ADM_FLOW_" + suffix), Is.EqualTo(1));
		}

		[Test]
		public void ActiveProcessKeepsItsNotificationFlagsWhenTheNotifyFormPosts() {
			// Takes the next process id from the workflow counter and inserts an ACTIVE process
			// directly.
			int processId = new ProcessDefinitionsManager(context.Db).GetWfCounter("WFPROCESS.ID_PROCESS");
			context.Insert("WFPROCESS", ("ID_PROCESS", processId), ("NAME", "ADM_ACTIVE_" + suffix), ("VERSION", 1), ("ID_PROCESS_STATUS", "ACTIVE"), ("ID_FOLDER", context.FolderId));
			context.Insert("WFACTIVITY", ("ID_PROCESS", processId), ("ID_ACTIVITY", 1), ("NAME", "SUBMIT"), ("ID_ACTIVITY_TYPE", "MANUAL"), ("ID_ASSIGN_TYPE", "PULL"),
				("DISP_ORDER", 1), ("VISIBLE", "Y"), ("NOTIFY_TODO", "Y"), ("NOTIFY_ASSIGN_TODO", "Y"));
			// the form of a read-only process has its check boxes disabled, so it posts none of them
			Post("QUERY", "PROCESS_WORKFLOW_FORM_NOTIFY", "ID_PROCESS", processId.ToString(), "ID_ACTIVITY", "1", "SAVE_AUTO_NOTIFY", "Y", "CLOSE", "Y");
			Assert.That(Count("SELECT COUNT(*) FROM WFACTIVITY WHERE ID_PROCESS=@P0 AND NOTIFY_TODO='Y' AND NOTIFY_ASSIGN_TODO='Y'", processId), Is.EqualTo(1));
		}

		[Test]
		public void GlobalListIsSavedAndFilledFromCsv() {
			string name = "ADM_LIST_" + suffix;
			// A new list (IdList -1) with one TEXT column col1 titled Code and no data.
			Post("QUERY", "GLOBAL_LIST_SAVE", "jsonObject", "{\"IdList\":-1,\"Name\":\"" + name + "\",\"Header\":{\"col1\":{\"Title\":\"Code\",\"Type\":\"TEXT\"}},\"Data\":[]}");
			int listId = Count("SELECT ID_LIST FROM WFLIST WHERE NAME=@P0", name);
			Assert.That(listId, Is.GreaterThan(0));

			// The CSV gives titles on its first line and types on its second, then one item per
			// line; the quotes keep the comma of "Bread, white" inside one value.
			Post("QUERY", "GLOBAL_LIST_IMPORT_TEXT", "listID", listId.ToString(),
				"input", "\"Code\",\"Label\"\n\"TEXT\",\"TEXT\"\n\"A\",\"Apple\"\n\"B\",\"Bread, white\"\n");
			// Items were imported, and the list name still has a single row.
			Assert.That(Count("SELECT COUNT(*) FROM WFLIST_ITEMS WHERE ID_LIST=@P0", listId), Is.GreaterThan(0));
			Assert.That(Count("SELECT COUNT(*) FROM WFLIST WHERE NAME=@P0", name), Is.EqualTo(1));
		}

		[Test]
		public void HomePageOpens() {
			// The WELCOME query writes the home page script with its newProcess function.
			StringAssert.Contains("function newProcess()", Recorded("QUERY", "WELCOME"));
		}

		[Test]
		public void GroupAndProcessDataFormsShowTheirRecords() {
			string group = Convert.ToString(context.Db.ExecuteScalar("SELECT GROUPNAME FROM GROUPS WHERE ID_GROUP=@P0", new Hashtable { { "@P0", context.GroupId } }));
			// The group form shows the group's name as the value of its name field.
			StringAssert.Contains("minlength=\"1\" value=\"" + group + "\"", Recorded("QUERY", "GROUP_FORM", "ID_GROUP", context.GroupId.ToString()));

			string process = ProcessWithForm("ADM_DATA").ToString();
			// The only relevant data of the process is its FORM_HTML.
			string data = Count("SELECT ID_RELDATA FROM WFRELDATA WHERE ID_PROCESS=@P0", process).ToString();
			// The data form shows FORM_HTML in its name field, and the data list offers to edit it
			// as a FILE.
			StringAssert.Contains("maxlength=\"64\" value=\"FORM_HTML\"", Recorded("QUERY", "PROCESS_DATA_FORM", "ID_PROCESS", process, "ID_RELDATA", data));
			StringAssert.Contains("editProcessData(" + data + ",'FILE')", Recorded("QUERY", "PROCESS_DATA_LIST", "ID_PROCESS", process));
		}

		[Test]
		public void MappingDialogNamesItsRequiredFields() {
			// Directory 2's user mapping form warns about a required field left unmapped.
			StringAssert.Contains("is missing from the mapping", Recorded("QUERY", "MAPPING_USER_FORM", "DIRECTORY_ID", "2", "OBJECT_TYPE", "USERS"));
		}

		[Test]
		public void ParticipantUserPickerListsUsersWithoutSaving() {
			// Listing users for the context's managers role writes the FORM_ITEMS markup without
			// any save.
			StringAssert.Contains("FORM_ITEMS", Recorded("QUERY", "PARTICIPANT_USER_LIST", "ID_PARTICIPANT", context.ManagersId.ToString(), "ID_PARTICIPANT_TYPE", "ROLE"));
		}

		[Test]
		public void NewProcessDataFormOffersTheDefaultTimeZone() {
			int processId = ProcessWithForm("ADM_ZONE");
			// A new data (ID_RELDATA -1) form lists a time zone option with value 9.
			StringAssert.Contains("<option value=\"9\">", Recorded("QUERY", "PROCESS_DATA_FORM", "ID_PROCESS", processId.ToString(), "ID_RELDATA", "-1"));
		}

		[Test]
		public void NewProcessAndFormDesignerReadTheShippedTemplates() {
			// The new process form, and the form designer's default template, source and content,
			// are all read from shipped template files.
			StringAssert.Contains("PROCESS_TEMPLATE", Recorded("QUERY", "PROCESS_DEFINITION_FORM", "ID_PROCESS", "-1", "ID_FOLDER", context.FolderId.ToString()));
			string process = ProcessWithForm("ADM_FORM").ToString();
			StringAssert.Contains("HeaderTitleLabel", Recorded("QUERY", "PROCESS_FORM_GET_DEFAULT_TEMPLATE", "ID_PROCESS", process));
			StringAssert.Contains("HeaderTitleLabel", Recorded("QUERY", "PROCESS_FORM_SOURCE", "ID_PROCESS", process));
			StringAssert.Contains("HeaderTitleLabel", Recorded("QUERY", "PROCESS_FORM_CONTENT", "ID_PROCESS", process, "TEMPLATE_NAME", "Default.txt"));
		}

		[Test]
		public void FormDesignerKeepsTheMarkupBetweenTwoCommentedServerScripts() {
			// The same commented server script is put before and after the form.
			string script = "<!-- <script runat=\"server\">void Page_Load() {}</script> -->";
			// the form is kept in the database, where the test site reads it
			var definitions = new ProcessDefinitionsManager(context.Db);
			// isDatabaseStorageForFiles keeps the FORM_HTML file in the database instead of in the
			// site's folders.
			int processId = definitions.CreateProcess(new Hashtable { { "name", "ADM_SCRIPTS_" + suffix }, { "description", "Admin pages" }, { "isBuiltInForm", false },
				{ "isDatabaseStorageForFiles", true } }, context.Admin, null, context.FolderId, context.Settings);
			definitions.CreateProcessData(processId, "FORM_HTML", "Form", "FILE", true, false, "<html><head></head><body>" + script + "<form id=\"KEPT_FORM\"></form>" + script + "</body></html>",
				"text/html", "HTML Form", "html", context.Settings);
			string form = Recorded("QUERY", "PROCESS_FORM_CONTENT", "ID_PROCESS", processId.ToString());
			// The markup between the two scripts survives, while the scripts themselves are
			// removed.
			StringAssert.Contains("KEPT_FORM", form);
			StringAssert.DoesNotContain("Page_Load", form);
		}

		[Test]
		public void ProcessWithADefaultFileIsExportedToXpdl() {
			string process = ProcessWithForm("ADM_XPDL").ToString();
			// The export of a process whose FILE data has a default file writes the XPDL with its
			// DalviVio namespace.
			StringAssert.Contains("xmlns:DalviVio=\"http", Recorded("QUERY", "PROCESS_EXPORT_XPDL", "ID_PROCESS", process));
		}

		[Test]
		public void ParameterOfAUsedApplicationKeepsItsRequiredFlagWhenSaved() {
			// a used application shows REQUIRED as text only, so the form posts no REQUIRED
			int applicationId = context.NextId("WFAPPLICATION", "ID_APPLICATION");
			// An application with one required parameter AMOUNT, inserted directly.
			context.Insert("WFAPPLICATION", ("ID_APPLICATION", applicationId), ("NAME", "ADM_APP_PARAM_" + suffix), ("DESCRIPTION", "Application"), ("ID_APP_TYPE", "WEBAPP"),
				("URL", "http://localhost/app"), ("DISP_ORDER", applicationId), ("ACTIVE", "Y"));
			context.Insert("WFAPPLICATION_PARAM", ("ID_APPLICATION", applicationId), ("NUM_PARAM", 1), ("NAME", "AMOUNT"), ("DESCRIPTION", "Amount"), ("DIRECTION", "IN"),
				("ID_DATATYPE", "NUMERIC"), ("REQUIRED", "Y"));
			// NB_UTILIZATION 1 marks the application as used; the post changes the description and
			// omits REQUIRED.
			Post("QUERY", "APPLICATION_PARAMETERS_FORM", "ID_APPLICATION", applicationId.ToString(), "NUM_PARAM", "1", "NB_UTILIZATION", "1", "SAVE_REQUEST", "Y",
				"PARAM_NAME", "AMOUNT", "PARAM_DESCRIPTION", "Total amount", "PARAM_DATATYPE", "NUMERIC", "PARAM_DIRECTION", "IN");
			// The new description is saved while REQUIRED stays 'Y'.
			Assert.That(Count("SELECT COUNT(*) FROM WFAPPLICATION_PARAM WHERE ID_APPLICATION=@P0 AND DESCRIPTION='Total amount' AND REQUIRED='Y'", applicationId), Is.EqualTo(1));
		}

		[Test]
		public void GlobalParticipantIsOnlyDetachedFromTheProcessItIsDeletedFrom() {
			int processId = ProcessWithForm("ADM_DETACH");
			int participantId = context.NextId("WFPARTICIPANT", "ID_PARTICIPANT");
			// A global ROLE linked to the process as ACTOR.
			context.Insert("WFPARTICIPANT", ("ID_PARTICIPANT", participantId), ("NAME", "ADM_GLOBAL_" + suffix), ("GLOBAL_SCOPE", "Y"), ("ID_PARTICIPANT_TYPE", "ROLE"));
			context.Insert("WFPROCESS_PARTICIPANT", ("ID_PROCESS", processId), ("ID_PARTICIPANT", participantId), ("ID_PARTICIPANT_ROLE", "ACTOR"), ("DISP_ORDER", 1));
			// the delete request names no GLOBAL_SCOPE
			Post("QUERY", "PROCESS_PARTICIPANT_SAVE", "WFGEN_CSRF_TOKEN", Token, "ID_PROCESS", processId.ToString(), "ID_FOLDER", context.FolderId.ToString(),
				"ID_PARTICIPANT", participantId.ToString(), "DEL_REQUEST", "Y");
			// The link to the process is removed while the participant itself still exists.
			Assert.That(Count("SELECT COUNT(*) FROM WFPROCESS_PARTICIPANT WHERE ID_PROCESS=@P0 AND ID_PARTICIPANT=@P1", processId, participantId), Is.EqualTo(0));
			Assert.That(Count("SELECT COUNT(*) FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@P0", participantId), Is.EqualTo(1));
		}

		[Test]
		public void FolderManagerDownloadsOnlyTheDataFilesOfHisProcesses() {
			int own = ProcessWithForm("ADM_OWN_FILE"), other = ProcessOfAnotherFolder("ADM_OTHER_FILE");
			// The default dataset of a process's FILE data, which is what the download asks for.
			const string Data = "SELECT ID_DATASET_DEFAULT FROM WFPROCESS_RELDATA WHERE ID_PROCESS=@P0";
			// Names the folder manager's own process and its data; only the dataset id changes
			// between the two calls.
			string query = "QUERY=PROCESS_DATA_DOWNLOAD&ID_PROCESS=" + own + "&ID_RELDATA=" + Count("SELECT ID_RELDATA FROM WFRELDATA WHERE ID_PROCESS=@P0", own) + "&ID_DATASET=";
			StringAssert.DoesNotContain("Security error", AsFolderManager(query + Count(Data, own)));
			// Asking for the other folder's dataset through the own process is refused with a
			// security error.
			StringAssert.Contains("Security error", AsFolderManager(query + Count(Data, other)));
		}

		[Test]
		public void FolderManagerAddsParticipantsOnlyToProcessesOfHisFolder() {
			int own = ProcessWithForm("ADM_OWN_ROLE"), other = ProcessOfAnotherFolder("ADM_OTHER_ROLE");
			const string Added = "SELECT COUNT(*) FROM WFPROCESS_PARTICIPANT WHERE ID_PROCESS=@P0 AND ID_PARTICIPANT=@P1";
			foreach (int process in new[] { own, other }) {
				// Adds the managers role to the process, which only works for the own process.
				AsFolderManager("QUERY=PROCESS_PARTICIPANT_SELECT&SAVE=Y&ID_PROCESS=" + process + "&ID_PARTICIPANT=" + context.ManagersId);
				Assert.That(Count(Added, process, context.ManagersId), Is.EqualTo(process == own ? 1 : 0));
				// Each listing of the other folder's process answers with a security error, while
				// the own process's listings don't; the query name labels a failing assertion.
				foreach (string query in new[] { "LIST", "USER_LIST", "GROUP_LIST", "DIRECTORY_LIST", "COORDINATOR_LIST" })
					Assert.That(AsFolderManager("QUERY=PROCESS_PARTICIPANT_" + query + "&WFGEN_CSRF_TOKEN=" + Token + "&ID_PROCESS=" + process).Contains("Security error"), Is.EqualTo(process == other), query);
			}
			// Saving and adding a participant inline on the other folder's process are refused as
			// well.
			StringAssert.Contains("Security error", AsFolderManager("QUERY=PROCESS_PARTICIPANT_SAVE&WFGEN_CSRF_TOKEN=" + Token + "&ID_PROCESS=" + other));
			StringAssert.Contains("Security error", AsFolderManager("QUERY=PARTICIPANT_SAVE_INLINE&ID_PROCESS=" + other));
			// the form of a process of another folder shows not even its name
			StringAssert.DoesNotContain("ADM_OTHER_ROLE_" + suffix, AsFolderManager("QUERY=PROCESS_DEFINITION_FORM&VERSION=1&ID_PROCESS=" + other));
		}

		[Test]
		public void FolderManagerReordersOnlyTheParticipantsOfProcessesOfHisFolder() {
			int own = ProcessWithForm("ADM_OWN_ORDER"), other = ProcessOfAnotherFolder("ADM_OTHER_ORDER");
			foreach (int process in new[] { own, other }) {
				// one participant left at order 2, as after the deletion of the first one
				new ProcessParticipantsManager(context.Db).CreateLocalProcessParticipant(new Hashtable { { "name", "APPROVER" }, { "description", "Approver" }, { "type", "HUMAN" } },
					context.Admin, process, new[] { 1 }, null, null, null, context.Settings);
				// Moves the single participant to order 2, leaving order 1 free.
				context.Db.ExecuteNonQuery("UPDATE WFPROCESS_PARTICIPANT SET DISP_ORDER=2 WHERE ID_PROCESS=@P0", new Hashtable { { "@P0", process } });
				// DECREASE at order 2 should move the participant off that order, which only
				// happens for the own process.
				AsFolderManager("QUERY=PROCESS_PARTICIPANT_REORDER&ID_PROCESS=" + process + "&DISP_ORDER=2&ACTION=DECREASE");
				Assert.That(Count("SELECT COUNT(*) FROM WFPROCESS_PARTICIPANT WHERE ID_PROCESS=@P0 AND DISP_ORDER=2", process), Is.EqualTo(process == own ? 0 : 1));
			}
		}

		[Test]
		public void FolderManagerRefreshesOnlyTheDefinitionOfProcessesOfHisFolder() {
			int own = ProcessWithForm("ADM_OWN_XPDL"), other = ProcessOfAnotherFolder("ADM_OTHER_XPDL");
			foreach (int process in new[] { own, other }) {
				// Clears the stored XPDL, then asks the workflow list to write it back.
				context.Db.ExecuteNonQuery("UPDATE WFPROCESS SET XPDL_WF=NULL WHERE ID_PROCESS=@P0", new Hashtable { { "@P0", process } });
				AsFolderManager("QUERY=PROCESS_WORKFLOW_LIST&REFRESH_XPDL_INTO_DB=Y&ID_PROCESS=" + process);
				// Only the own process gets its XPDL back; the other stays NULL.
				Assert.That(Count("SELECT COUNT(*) FROM WFPROCESS WHERE ID_PROCESS=@P0 AND XPDL_WF IS NULL", process), Is.EqualTo(process == own ? 0 : 1));
			}
		}

		[Test]
		public void DelegationIsCopiedToTheOtherVersionOfItsProcess() {
			// two active versions of a process, each with its own participant APPROVER mapped to the test user
			string name = "ADM_DELEGATE_" + suffix;
			var processIds = new int[2];
			// Version 1 uses participantId and version 2 participantId + 1.
			int participantId = context.NextId("WFPARTICIPANT", "ID_PARTICIPANT");
			for (int version = 1; version <= 2; version++) {
				int processId = processIds[version - 1] = new ProcessDefinitionsManager(context.Db).GetWfCounter("WFPROCESS.ID_PROCESS");
				context.Insert("WFPROCESS", ("ID_PROCESS", processId), ("NAME", name), ("VERSION", version), ("ID_PROCESS_STATUS", "ACTIVE"), ("ID_FOLDER", context.FolderId));
				context.Insert("WFPARTICIPANT", ("ID_PARTICIPANT", participantId + version - 1), ("NAME", "APPROVER"), ("ID_PROCESS", processId));
				context.Insert("WFPROCESS_PARTICIPANT", ("ID_PROCESS", processId), ("ID_PARTICIPANT", participantId + version - 1));
				context.Insert("WFPARTICIPANT_MAPTO", ("ID_PARTICIPANT", participantId + version - 1), ("NUM_MAPTO", 1), ("MAPTO", "USERS"), ("ID_USER", context.MemberId));
			}
			// the delegation as the delegation page saves it, then its end date changed
			var delegations = new DelegationsManager(context.Db);
			// The empty set of an unknown delegation (-1) gives the table layout to fill.
			DataSet delegation = delegations.GetDelegation(-1);
			DataRow row = delegation.Tables[0].NewRow();
			int delegationId = delegations.GetNewDelegationIdentifier();
			row["ID_DELEGATE"] = delegationId;
			row["ID_PROCESS"] = processIds[0];
			row["ID_PARTICIPANT"] = participantId;
			row["ID_USER"] = context.MemberId;
			// The member delegates to user 1 for version 1's participant.
			row["ID_USER_DELEGATE"] = 1;
			delegation.Tables[0].Rows.Add(row);
			delegations.CreateOrUpdateDelegation(delegation);
			DataSet saved = delegations.GetDelegation(delegationId);
			// Saving again with an end date set, as the delegation page does after an edit.
			saved.Tables[0].Rows[0]["DATE_END"] = DateTime.UtcNow.AddDays(7);
			delegations.CreateOrUpdateDelegation(saved);

			const string Rows = "SELECT COUNT(*) FROM WFDELEGATE WHERE ID_PROCESS=@P0 AND ID_PARTICIPANT=@P1 AND ID_USER=@P2 AND ID_USER_DELEGATE=1 AND DATE_END IS NOT NULL";
			Assert.That(Count(Rows, processIds[0], participantId, context.MemberId), Is.EqualTo(1));
			// The row with the end date exists for both versions, each with its own APPROVER
			// participant.
			Assert.That(Count(Rows, processIds[1], participantId + 1, context.MemberId), Is.EqualTo(1));
		}
	}
}
