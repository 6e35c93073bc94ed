/*
 * Runs a process's generated web form end to end in a hosted copy of the site. The one-time setup
 * loads the engine test process, gives user 1 its participant mappings and turns activity 1 into
 * an EFORMASPX application with data parameters. It also fills a global list of three cities and
 * has ProcessFormManager write the form from Html into the site. Each test calls Open to create a
 * request, start its SUBMIT action and write the work folder files, then posts the returned fields
 * to the form. It drives the form with PostBack and GridCommand and reads the written data back
 * with Table1. The setup state is shared by all tests and deleted once at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using DalviVio.My.Data;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.My.Security;
using Selnotec.Tests.Engine;
using Selnotec.Tests.WebUI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.UI.Portal;

namespace Selnotec.Tests.WebForms {
	/// <summary>
	/// A process's built-in web form, made by the form designer (ProcessFormManager) into a copy of the site: the
	/// portal's post opens it for the SUBMIT action (application EFORMASPX), its submit writes the action's data and
	/// sends the browser back to the portal, which completes the action.
	/// </summary>
	[TestFixture]
	public class WebFormTests {
		/// <summary>
		/// Two grid rows in the data layout: each ITEMS element holds one element per column and is
		/// appended after Table1.
		/// </summary>
		private const string Items = "<ITEMS><ITEMS_NAME>apple</ITEMS_NAME><ITEMS_QTY>2</ITEMS_QTY></ITEMS><ITEMS><ITEMS_NAME>pear</ITEMS_NAME><ITEMS_QTY>5</ITEMS_QTY></ITEMS>";
		/// <summary>
		/// The form markup is one SUBMIT section holding a numeric amount and a comment. It also
		/// has a span filled by a query, a reason required when AMOUNT is "100" and a file upload.
		/// A city list from FORM_CITIES is filtered to codes starting with P and sorted by name
		/// descending, followed by the ITEMS grid. The draft and submit buttons sit outside the
		/// section.
		/// </summary>
		private const string Html = "<html><head><title>Expense</title></head><body><form id=\"form1\"><div class=\"Sections\">"
			+ "<div id=\"SUBMIT\" class=\"Section\"><div class=\"SectionHeader\"><span class=\"SectionHeaderTitle\">Request</span></div>"
			+ "<input type=\"text\" id=\"AMOUNT\" fielddatatype=\"Numeric\" /><textarea id=\"COMMENT\"></textarea>"
			+ "<span id=\"REQUESTER\" connectionname=\"MainDbSource\" selectcommand=\"SELECT USERNAME FROM USERS WHERE ID_USER=1\"></span>"
			+ "<input type=\"text\" id=\"REASON\" requiredcondition=\"AMOUNT.Text == &quot;100&quot;\" />"
			+ "<input type=\"file\" id=\"RECEIPT\" workflowfileupload=\"true\" /><select id=\"CITY\" globallistname=\"FORM_CITIES\" datavaluefield=\"Code\" datatextfield=\"Name\" "
			+ "sortfield=\"Name\" sortascending=\"false\" filterfield=\"Code\" filtercomparisonoperator=\"StartsWith\" filterdefaultvalue1=\"P\"></select>"
			+ "<table class=\"FieldValueInputGridview\" id=\"ITEMS\"><thead><tr><th>Name</th><th>Quantity</th></tr></thead><tbody><tr><td><input type=\"text\" id=\"ITEMS_NAME\" /></td>"
			+ "<td><input type=\"text\" id=\"ITEMS_QTY\" fielddatatype=\"Numeric\" /></td></tr></tbody></table></div></div>"
			+ "<input type=\"button\" id=\"saveAsDraftButton\" value=\"Save\" /><input type=\"submit\" id=\"submitButton\" value=\"Submit\" /></form></body></html>";
		private EngineTestProcess process;
		private WorkflowsManager engine;
		private WorkflowUserIdentity admin;
		/// <summary>
		/// The hosted site with the generated form, created once and deleted in Stop.
		/// </summary>
		private WebSite site;
		/// <summary>
		/// The form's relative URL, built from the process id under ENGINE_TEST_ and V1.
		/// </summary>
		private string formUrl;

		[OneTimeSetUp]
		public void Start() {
			process = new EngineTestProcess();
			process.Load();
			// User 1 creates and performs every request; its name is what the REQUESTER span's
			// query reads.
			admin = new WorkflowUserIdentity(1, process.Db);
			var ids = new Hashtable { { "@ID_USER", process.UserId }, { "@ID_PROCESS", process.ProcessId } };
			// User 1 takes the test user's place in every participant mapping.
			process.Db.ExecuteNonQuery("UPDATE WFPARTICIPANT_MAPTO SET ID_USER=1 WHERE ID_USER=@ID_USER", ids);
			// Activity 1 is set to run the EFORMASPX application, which is how the portal opens
			// this form for SUBMIT.
			process.Db.ExecuteNonQuery("UPDATE WFACTIVITY SET ID_ACTIVITY_TYPE='APPLICATION', ID_APPLICATION=(SELECT ID_APPLICATION FROM WFAPPLICATION WHERE NAME='EFORMASPX') WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=1", ids);
			// SUBMIT's parameters are AMOUNT as out, COMMENT as in and out, RECEIPT as an out
			// file, FORM_DATA as an in and out file, and FORM_DRAFT as out text.
			process.Param(EngineTestProcess.Submit, "AMOUNT", "OUT", process.AmountId);
			foreach (var data in new[] { ("COMMENT", "INOUT", "TEXT"), ("RECEIPT", "OUT", "FILE"), ("FORM_DATA", "INOUT", "FILE"), ("FORM_DRAFT", "OUT", "TEXT") })
				process.Param(EngineTestProcess.Submit, data.Item1, data.Item2, process.Data(data.Item1, data.Item3));
			// The administration's global list of cities (code, name) the form's list shows.
			process.Db.ExecuteNonQuery("DELETE FROM WFLIST_ITEMS WHERE ID_LIST IN (SELECT ID_LIST FROM WFLIST WHERE NAME='FORM_CITIES')", new Hashtable());
			// The list left by an earlier run is deleted, items before the list itself, so the
			// setup can run again on the same database.
			process.Db.ExecuteNonQuery("DELETE FROM WFLIST WHERE NAME='FORM_CITIES'", new Hashtable());
			// The new list id is the highest id plus one, or 1 on an empty table; NB_ITEMS of 3
			// matches the three items inserted next.
			process.Db.ExecuteNonQuery("INSERT INTO WFLIST (ID_LIST, NAME, FIELD1_NAME, FIELD1_TYPE, FIELD2_NAME, FIELD2_TYPE, NB_ITEMS) SELECT COALESCE(MAX(ID_LIST), 0) + 1, 'FORM_CITIES', 'Code', 'TEXT', 'Name', 'TEXT', 3 FROM WFLIST", new Hashtable());
			// The items are inserted in the order Lyon, Paris, Poitiers, all in English.
			foreach (var city in new[] { (1, "LY", "Lyon"), (2, "PA", "Paris"), (3, "PO", "Poitiers") })
				process.Db.ExecuteNonQuery("INSERT INTO WFLIST_ITEMS (ID_LIST, DISP_ORDER, LANGUAGE, FIELD1_TEXT, FIELD2_TEXT) SELECT ID_LIST, @P0, 'en', @P1, @P2 FROM WFLIST WHERE NAME='FORM_CITIES'",
					new Hashtable { { "@P0", city.Item1 }, { "@P1", city.Item2 }, { "@P2", city.Item3 } });
			engine = new WorkflowsManager(process.Settings);
			// The configuration is returned unchanged, unlike the secure-mode site built later.
			site = new WebSite(config => config, typeof(PageController));
			// Writes the form application under the site's wfapps/webforms folder, where formUrl
			// points.
			new ProcessFormManager(process.ProcessId, process.Db, null) { Html = Html }.CreateApplication(site.PhysicalPath + "/wfapps/webforms");
			formUrl = "wfapps/webforms/ENGINE_TEST_" + process.ProcessId + "/V1/Default.aspx";
		}

		[OneTimeTearDown]
		public void Stop() {
			// Deletes the site and the process's own folder.
			site.Delete();
			Directory.Delete(process.SitePath, true);
		}

		/// <summary>
		/// Starts a request's SUBMIT, writes its work folder as the portal's ShowForm does (the IN values as Table1 columns)
		/// and the rows of the form's grid, and returns the fields the portal posts to the form.
		/// </summary>
		private Dictionary<string, string> Open(out int requestId, out int actionId, string table1, string rows = "") {
			// Each call creates a new request, so no two tests share a work folder.
			requestId = engine.CreateRequest(process.ProcessId, admin, admin);
			actionId = DataAccess.GetInt32FieldValue(engine.GetAction(requestId, "SUBMIT"), "ID_ACTIVITY_INST");
			engine.StartAction(requestId, actionId, admin);
			// Gets this request and action's work folder under the site's App_Data; the files
			// below are written into it.
			string folder = EFormAspxHelper.EFormPath(null, requestId, actionId, site.PhysicalPath + "/App_Data\\Files\\EFormAspx", true);
			new ContextParameters(engine.GetActionContext(requestId, actionId, admin).GetXml()).Save(folder + "\\context.xml");
			// session.xml gives the form its folder, its language and the XPath of the values row,
			// with no reply address and a delegator of -1.
			File.WriteAllText(folder + "\\session.xml", "<Session><Path>" + folder + "</Path><ReplyTo /><Lang>en-US</Lang><EncType /><ParamsXPath>NewDataSet/Table1</ParamsXPath>"
				+ "<FilterProcessId>-1</FilterProcessId><IdUserDelegator>-1</IdUserDelegator><BackUrlSubmit /><BackTargetSubmit /></Session>");
			// dataIN and dataOUT start out identical: Table1 with CURRENT_ACTION SUBMIT and the
			// given values, followed by the grid rows. Table1 later reads dataOUT to see what the
			// form wrote.
			foreach (string file in new[] { "dataIN.xml", "dataOUT.xml" })
				File.WriteAllText(folder + "\\" + file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><NewDataSet><Table1><CURRENT_ACTION>SUBMIT</CURRENT_ACTION>" + table1 + "</Table1>" + rows + "</NewDataSet>");
			// The instance path points at dataOUT.xml. The reply address is the portal page that
			// completes the action, carrying the URL-encoded folder and the request and action
			// ids.
			return new Dictionary<string, string> {
				{ "WFGEN_INSTANCE_PATH", folder + "\\dataOUT.xml" }, { "WFGEN_STORAGE_PATH", folder }, { "WFGEN_LANG", "en-US" }, { "WFGEN_USER_TZ", "+00:00" },
				{ "WFGEN_USER_TZ_INFO", "" }, { "WFGEN_PARAMS_XPATH", "NewDataSet/Table1" },
				{ "WFGEN_REPLY_TO", "/PageController.aspx?QUERY=EFORMASPX_DO_FORM&FOLDER_PATH=" + HttpUtility.UrlEncode(folder) + "&WFGEN_ID_PROCESS_INST=" + requestId + "&WFGEN_ID_ACTIVITY_INST=" + actionId + "&ID_USER_DELEGATOR=-1" }
			};
		}

		/// <summary>The form's post-back: its hidden fields, the values and the button.</summary>
		private WebSite.Response PostBack(WebSite.Response form, string button, IDictionary<string, string> values, (string, string, string)? file = null, WebSite on = null) {
			// Copies every hidden input of the rendered page, HTML-decoded, so the post-back
			// carries the form's state. The pattern expects name, id and value in that order.
			var fields = Regex.Matches(form.Text, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
				.ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
			// Given values override hidden fields with the same name.
			foreach (var value in values)
				fields[value.Key] = value.Value;
			// A button counts as clicked when its name is posted; any value will do.
			if (button != null)
				fields[button] = "x";
			// Posts to the main site unless another is given; the optional file is (field, file
			// name, content).
			return (on ?? site).Post(formUrl, fields, null, file);
		}

		/// <summary>A button of the ITEMS grid (Edit$0, Update$0, Delete$1...), with the values of the fields of its edit row.</summary>
		private WebSite.Response GridCommand(WebSite.Response form, string command, params (string, string)[] cells) {
			// A grid command is a post-back whose target is the grid and whose argument names the
			// command and the row index.
			var values = new Dictionary<string, string> { { "__EVENTTARGET", "ITEMS" }, { "__EVENTARGUMENT", command } };
			foreach (var cell in cells)
				values[Regex.Match(form.Text, "name=\"([^\"]*\\$" + cell.Item1 + ")\"").Groups[1].Value] = cell.Item2;
			WebSite.Response response = PostBack(form, null, values);
			// Every grid command must return the page itself with status 200, and the page text
			// serves as the failure message.
			Assert.That(response.Status, Is.EqualTo(200), response.Text);
			return response;
		}

		private static XmlNode Table1(string dataPath) {
			var data = new XmlDocument();
			// Backslashes are turned into slashes before loading because Open builds paths with
			// both.
			data.Load(dataPath.Replace('\\', '/'));
			return data.SelectSingleNode("NewDataSet/Table1");
		}

		[Test]
		public void SubmittedFormCompletesTheActionWithItsValuesAndFile() {
			// COMMENT arrives with a value and is required, and the grid starts with the two Items
			// rows.
			var fields = Open(out int requestId, out int actionId, "<COMMENT>Taxi</COMMENT><FORM_FIELDS_REQUIRED>COMMENT</FORM_FIELDS_REQUIRED>", Items);

			WebSite.Response form = site.Post(formUrl, fields);
			Assert.That(form.Status, Is.EqualTo(200), form.Text);
			// The textarea's value follows a newline in the markup, and the span shows user 1's
			// name as read by its query.
			StringAssert.Contains("\nTaxi</textarea>", form.Text);
			StringAssert.Contains("<span id=\"REQUESTER\">admin</span>", form.Text);
			// The grid's first row is edited and updated, its second deleted.
			WebSite.Response edited = GridCommand(form, "Edit$0");
			StringAssert.Contains("value=\"apple\"", edited.Text);
			// Update$0 saves plum with quantity 2 in row 0, then Delete$1 removes pear, so only
			// the updated row remains.
			form = GridCommand(GridCommand(edited, "Update$0", ("ITEMS_NAME", "plum"), ("ITEMS_QTY", "2")), "Delete$1");
			StringAssert.Contains(">plum</span>", form.Text);
			StringAssert.DoesNotContain("pear", form.Text);

			// AMOUNT is typed with a thousands separator, 1,234.5, and is expected to be stored as
			// 1234.5.
			WebSite.Response submitted = PostBack(form, "submitButton", new Dictionary<string, string> { { "AMOUNT", "1,234.5" }, { "COMMENT", "Taxi and train" } }, ("RECEIPT$File", "receipt.txt", "paid"));
			// A valid submit answers 302, and the location ends with the reply address.
			Assert.That(submitted.Status, Is.EqualTo(302), submitted.Text);
			StringAssert.EndsWith(fields["WFGEN_REPLY_TO"], submitted.Location);
			Assert.That(Table1(fields["WFGEN_INSTANCE_PATH"])["AMOUNT"].InnerText, Is.EqualTo("1234.5"));
			Assert.That(Table1(fields["WFGEN_INSTANCE_PATH"]).ParentNode.SelectNodes("ITEMS").Cast<XmlNode>().Select(r => r.InnerXml),
				Is.EqualTo(new[] { "<ITEMS_NAME>plum</ITEMS_NAME><ITEMS_QTY>2</ITEMS_QTY>" }));
			// The uploaded file lands in the storage folder under its own name, and
			// form_archive.htm holds the submitted page.
			Assert.That(File.ReadAllText(fields["WFGEN_STORAGE_PATH"] + "/receipt.txt"), Is.EqualTo("paid"));
			StringAssert.Contains("Taxi and train", File.ReadAllText(fields["WFGEN_STORAGE_PATH"] + "/form_archive.htm"));

			// Replays the portal's completion request from the redirect: the path from
			// PageController.aspx onward, and the query after "?".
			string reply = submitted.Location.Substring(submitted.Location.IndexOf("PageController.aspx", StringComparison.Ordinal));
			site.Get("PageController.aspx", reply.Substring(reply.IndexOf('?') + 1));

			// Only after that call is the action closed and its values in the request context:
			// AMOUNT as a number, FORM_DRAFT as N for a submit, and RECEIPT as a file reference.
			Assert.That(engine.GetAction(requestId, actionId)["ID_STATE"], Is.EqualTo("closed"));
			var data = new ContextParameters(engine.GetRequestContext(requestId).GetXml());
			Assert.That(data["AMOUNT"].Value, Is.EqualTo(1234.5));
			Assert.That(data["COMMENT"].Value, Is.EqualTo("Taxi and train"));
			Assert.That(data["FORM_DRAFT"].Value, Is.EqualTo("N"));
			Assert.That(((ContextFileReference)data["RECEIPT"].Value).Name, Is.EqualTo("receipt.txt"));
		}

		/// <summary>
		/// Each case breaks one rule: an empty required COMMENT, a non-numeric AMOUNT, or a grid
		/// row with an empty required ITEMS_NAME.
		/// </summary>
		[TestCase("", "5", "", "The required fields are empty.")]
		[TestCase("Taxi", "five", "", "The number is not valid.")]
		[TestCase("Taxi", "5", "<ITEMS><ITEMS_NAME /><ITEMS_QTY>1</ITEMS_QTY></ITEMS>", "The required columns in the grid views are empty.")]
		public void InvalidFormStaysOpenWithItsMessage(string comment, string amount, string rows, string message) {
			var fields = Open(out _, out _, "<FORM_FIELDS_REQUIRED>COMMENT,ITEMS_NAME</FORM_FIELDS_REQUIRED>", rows);

			WebSite.Response response = PostBack(site.Post(formUrl, fields), "submitButton", new Dictionary<string, string> { { "AMOUNT", amount }, { "COMMENT", comment } });

			Assert.That(response.Status, Is.EqualTo(200));
			StringAssert.Contains("alert('" + message + "');", response.Text);
			// A refused submit writes nothing, so AMOUNT is absent from dataOUT.
			Assert.That(Table1(fields["WFGEN_INSTANCE_PATH"])["AMOUNT"], Is.Null);
		}

		[Test]
		public void GridRowWithAnInvalidNumberStaysInEditModeWithTheGridsMessage() {
			WebSite.Response edited = GridCommand(site.Post(formUrl, Open(out _, out _, "", Items)), "Edit$0");

			// The quantity abc is refused: the grid shows its alert and keeps the typed value in
			// the edit row.
			WebSite.Response refused = GridCommand(edited, "Update$0", ("ITEMS_NAME", "plum"), ("ITEMS_QTY", "abc"));

			StringAssert.Contains("alert('A number in the grid view is not valid.');", refused.Text);
			StringAssert.Contains("value=\"abc\"", refused.Text);
		}

		[Test]
		public void FieldRequiredByItsConditionIsRequiredFromTheNextPost() {
			var fields = Open(out _, out _, "");
			var values = new Dictionary<string, string> { { "AMOUNT", "100" }, { "COMMENT", "Taxi" } };

			// The amount's change posts the form back; the condition then holds.
			WebSite.Response changed = PostBack(site.Post(formUrl, fields), "__EVENTTARGET", values);
			// After the post-back with AMOUNT 100, REASON is shown with the required mark, and a
			// submit without it is refused.
			StringAssert.Contains("id=\"REASON\" style=\"border-color:Red;\"", changed.Text);
			StringAssert.Contains("The required fields are empty.", PostBack(changed, "submitButton", values).Text);
		}

		[Test]
		public void ReadOnlySectionKeepsItsValues() {
			// FORM_FIELDS_READONLY names the SUBMIT section, so its fields render read-only.
			var fields = Open(out _, out _, "<COMMENT>Taxi</COMMENT><FORM_FIELDS_READONLY>SUBMIT</FORM_FIELDS_READONLY>");

			WebSite.Response form = site.Post(formUrl, fields);
			StringAssert.Contains("readonly=\"ReadOnly\" name=\"COMMENT\"", form.Text);
			// A changed value is posted and accepted, yet dataOUT keeps Taxi from the input.
			Assert.That(PostBack(form, "submitButton", new Dictionary<string, string> { { "COMMENT", "Changed" } }).Status, Is.EqualTo(302));

			Assert.That(Table1(fields["WFGEN_INSTANCE_PATH"])["COMMENT"].InnerText, Is.EqualTo("Taxi"));
		}

		[Test]
		public void DraftIsSubmittedWithoutItsRequiredFields() {
			var fields = Open(out _, out _, "<FORM_FIELDS_REQUIRED>COMMENT</FORM_FIELDS_REQUIRED>");

			// The draft button skips the required check, and FORM_DRAFT is set to Y.
			WebSite.Response response = PostBack(site.Post(formUrl, fields), "saveAsDraftButton", new Dictionary<string, string> { { "COMMENT", "" } });

			Assert.That(response.Status, Is.EqualTo(302));
			Assert.That(Table1(fields["WFGEN_INSTANCE_PATH"])["FORM_DRAFT"].InnerText, Is.EqualTo("Y"));
		}

		[Test]
		public void SecureModeFieldsAreDecodedWithTheApplicationKey() {
			// A second site with secure mode on and an encryption key, made by replacing both
			// settings in its configuration.
			var secure = new WebSite(config => config.Replace("\"ApplicationSecurityEnableWebAppsSecureMode\" value=\"N\"", "\"ApplicationSecurityEnableWebAppsSecureMode\" value=\"Y\"")
				.Replace("\"ApplicationSecurityEncryptionKey\" value=\"\"", "\"ApplicationSecurityEncryptionKey\" value=\"form-key\""));
			try {
				new ProcessFormManager(process.ProcessId, process.Db, null) { Html = Html }.CreateApplication(secure.PhysicalPath + "/wfapps/webforms");
				// The portal's secure fields: the work folder relative to the data folder, and the reply address, encoded.
				string folder = EFormAspxHelper.EFormPath(null, 1, 1, secure.PhysicalPath + "/App_Data\\Files\\EFormAspx", true, true);
				File.WriteAllText(folder + "\\dataOUT.xml", "<NewDataSet><Table1><CURRENT_ACTION>SUBMIT</CURRENT_ACTION><COMMENT>Taxi</COMMENT></Table1></NewDataSet>");
				// Takes the folder's path from \Files\ onward with forward slashes; for example,
				// …\Files\EFormAspx\a gives /Files/EFormAspx/a.
				string formName = folder.Substring(folder.IndexOf("\\Files\\", StringComparison.Ordinal)).Replace("\\", "/");
				// The paths and the reply address are encoded with the key the secure site uses,
				// and the language stays plain.
				var fields = new Dictionary<string, string> {
					{ "WFGEN_INSTANCE_PATH", CryptographyHelper.Encode(formName + "/dataOUT.xml", "form-key") }, { "WFGEN_STORAGE_PATH", CryptographyHelper.Encode(formName, "form-key") },
					{ "WFGEN_REPLY_TO", CryptographyHelper.Encode("/PageController.aspx?QUERY=EFORMASPX_DO_FORM", "form-key") }, { "WFGEN_LANG", "en-US" }
				};

				WebSite.Response form = secure.Post(formUrl, fields);
				StringAssert.Contains("\nTaxi</textarea>", form.Text);
				// The post-back goes to the secure site, which is passed as on.
				WebSite.Response submitted = PostBack(form, "submitButton", new Dictionary<string, string> { { "COMMENT", "Train" } }, null, secure);

				// The redirect goes to the decoded reply address.
				StringAssert.EndsWith("/PageController.aspx?QUERY=EFORMASPX_DO_FORM", submitted.Location);
				Assert.That(Table1(folder + "/dataOUT.xml")["COMMENT"].InnerText, Is.EqualTo("Train"));
			}
			finally {
				// The site is deleted even if an assertion fails.
				secure.Delete();
			}
		}

		[Test]
		public void GlobalListShowsItsFilteredItemsSortedWithTheActionsValueSelected() {
			WebSite.Response form = site.Post(formUrl, Open(out _, out _, "<CITY>PA</CITY>"));

			// The P filter keeps PA and PO, and sorting by name descending puts Poitiers first; PA
			// is selected from the CITY value.
			Assert.That(form.Text, Does.Match("<option value=\"PO\">Poitiers</option>\\s*<option selected=\"selected\" value=\"PA\">Paris</option>"));
			StringAssert.DoesNotContain("Lyon", form.Text);
		}
	}
}
