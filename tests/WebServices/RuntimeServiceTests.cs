/*
 * Runs the runtime web service end to end. Start seeds a two-activity test process under fresh
 * ids, with its participants, data and form. It then copies the site into a temporary folder,
 * rewrites its web.config for the test database and creates a SiteHost in an ASP.NET application
 * domain. Most tests call the service through Soap, which builds the envelope, sends it through
 * SiteHost.Send and returns the result element or throws the fault text; some also check the
 * database directly. Stop deletes the rows the process and the tests created, instances before
 * definitions, and then the copied site.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Xml;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.My.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Tests.WebServices {
	/// <summary>
	/// Serves requests through the ASP.NET runtime of a copy of web/ (its web.config pointed at the
	/// test database), as the site does behind nginx: the authentication module, the .asmx file, the service.
	/// </summary>
	public class SiteHost : MarshalByRefObject {
		/// <summary>
		/// Feeds one prebuilt request to HttpRuntime. Every path method returns the page relative
		/// to the application root, the whole body is preloaded, and the Authorization,
		/// Content-Type, Content-Length and SOAPAction headers come from the constructor's
		/// arguments.
		/// </summary>
		private class Request : SimpleWorkerRequest {
			private readonly string page, verb, contentType, soapAction, authorization;
			private readonly byte[] body;
			/// <summary>
			/// Holds the last status code ASP.NET sent; it stays 0 if none is ever sent.
			/// </summary>
			public int Status;

			public Request(string page, string query, TextWriter output, string verb, string contentType, string soapAction, string authorization, byte[] body) : base(page, query, output) {
				this.page = page; this.verb = verb; this.contentType = contentType; this.soapAction = soapAction; this.authorization = authorization; this.body = body;
			}

			public override string GetUriPath() => "/" + page;
			public override string GetFilePath() => "/" + page;
			public override string GetPathInfo() => string.Empty;
			/// <summary>
			/// HttpRuntime.AppDomainAppPath is the site folder here because the request is built
			/// inside the hosted domain, so the .asmx resolves within the copy.
			/// </summary>
			public override string GetFilePathTranslated() => Path.Combine(HttpRuntime.AppDomainAppPath, page);
			public override string GetHttpVerbName() => verb;
			/// <summary>
			/// Records the code before passing it on, so Send can report it alongside the text
			/// written to output.
			/// </summary>
			public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; base.SendStatus(statusCode, statusDescription); }
			public override byte[] GetPreloadedEntityBody() => body;
			/// <summary>
			/// The preloaded bytes are declared to be the whole body, so the runtime never asks to
			/// read more.
			/// </summary>
			public override bool IsEntireEntityBodyIsPreloaded() => true;
			public override string GetUnknownRequestHeader(string name) => name == "SOAPAction" ? soapAction : base.GetUnknownRequestHeader(name);
			/// <summary>
			/// SOAPAction is the only unknown header; when it isn't set, null reports that there
			/// are none.
			/// </summary>
			public override string[][] GetUnknownRequestHeaders() => soapAction == null ? null : new[] { new[] { "SOAPAction", soapAction } };

			public override string GetKnownRequestHeader(int index) {
				switch (index) {
					case HeaderAuthorization: return authorization;
					case HeaderContentType: return contentType;
					// Null when there is no body, as for the description GET; otherwise the byte
					// count of the UTF-8 body, not its character count.
					case HeaderContentLength: return body?.Length.ToString();
					default: return base.GetKnownRequestHeader(index);
				}
			}
		}

		/// <summary>The status and the body of the response.</summary>
		public string[] Send(string page, string query, string verb, string contentType, string soapAction, string authorization, string body) {
			// Runs in the site's domain: the test domain calls it through the MarshalByRefObject
			// proxy, and only strings come back.
			StringWriter output = new StringWriter();
			// The body is encoded as UTF-8, matching the charset Soap names in its content type; a
			// null body stays null, so no Content-Length is sent.
			Request request = new Request(page, query, output, verb, contentType, soapAction, authorization, body == null ? null : Encoding.UTF8.GetBytes(body));
			HttpRuntime.ProcessRequest(request);
			return new[] { request.Status.ToString(), output.ToString() };
		}
	}

	[TestFixture]
	public class RuntimeServiceTests {
		/// <summary>
		/// Ns is the service namespace, used both in the SOAPAction header and to find the result
		/// element; Page is relative to the site root.
		/// </summary>
		private const string Ns = "http://www.workflow-services.example/services", Page = "DalviVio/Services/RuntimeService.asmx";
		/// <summary>
		/// Direct connection to the same test database the copied web.config points at, used for
		/// seeding, cleanup and checks.
		/// </summary>
		private readonly DataAccess db = new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString);
		/// <summary>
		/// A new folder name for each fixture instance, so a leftover copy from an earlier run is
		/// never reused.
		/// </summary>
		private readonly string site = Path.Combine(Path.GetTempPath(), "selnotec-ws-" + Guid.NewGuid().ToString("N"));
		private SiteHost host;
		/// <summary>
		/// Ids chosen in Start; Stop uses them to delete what was seeded.
		/// </summary>
		private int processId, requester, actor, outsider, form;
		private string processName;

		[OneTimeSetUp]
		public void Start() {
			// Next gives one past the column's current maximum, read through GetInt32FieldValue
			// with 0 as its default argument. For example, a highest ID_USER of 41 makes outsider
			// 42.
			int Next(string table, string column) => DataAccess.GetInt32FieldValue(db.ExecuteScalar($"SELECT MAX({column}) FROM {table}", new Hashtable()), 0) + 1;
			// The process id lies 2000 above the next free one: with a maximum of 57 it becomes
			// 2058, and processName becomes WS_TEST_2058.
			processId = Next("WFPROCESS", "ID_PROCESS") + 2000;
			processName = "WS_TEST_" + processId;
			outsider = Next("USERS", "ID_USER");
			requester = Next("WFPARTICIPANT", "ID_PARTICIPANT");
			// The actor takes the id after the requester's, which is also free because the
			// requester's id is already one past the maximum.
			actor = requester + 1;
			int data = Next("WFRELDATA", "ID_RELDATA");
			form = Next("WFAPPLICATION", "ID_APPLICATION");
			// The form application the SUBMIT activity points at; its name carries the process id.
			Exec("INSERT INTO WFAPPLICATION (ID_APPLICATION, NAME, DESCRIPTION, ID_APP_TYPE, URL, ACTIVE) VALUES (@A, @NAME, 'Web service test form', 'WEBAPP', 'form.aspx', 'Y')", "@A", form, "@NAME", "WS_FORM_" + processId);
			// The outsider's id comes from the @U default of Exec. The password is stored as
			// MD5Encrypt returns it, and the refusal test signs in with the same plain text.
			Exec("INSERT INTO USERS (ID_USER, ID_DIRECTORY, USERNAME, FIRSTNAME, LASTNAME, ACTIVE, ARCHIVE, LANGUAGE, PASSWORD) VALUES (@U, 1, 'ws_outsider', 'Out', 'Sider', 'Y', 'N', 'en', @PWD)",
				"@PWD", CryptographyHelper.MD5Encrypt("Outsider-pass1"));
			// An active process under the test name; @P comes from Exec's defaults, and both dates
			// take the same UTC time.
			Exec("INSERT INTO WFPROCESS (ID_PROCESS, NAME, DESCRIPTION, VERSION, ID_PROCESS_STATUS, ACCESSLEVEL, SUBFLOW, TEST, DATE_CREATION, DATE_UPDATE) VALUES (@P, @NAME, 'Web service test', 1, 'ACTIVE', 'API', 'Y', 'N', @NOW, @NOW)",
				"@NAME", processName, "@NOW", DateTime.UtcNow);
			// Each participant gets its own row, a mapping to user 1 and a process role named
			// after itself.
			foreach (var participant in new[] { (requester, "REQUESTER"), (actor, "ACTOR") }) {
				Exec("INSERT INTO WFPARTICIPANT (ID_PARTICIPANT, NAME, ID_PROCESS, ID_PARTICIPANT_TYPE, GLOBAL_SCOPE) VALUES (@ID, @ROLE, @P, 'HUMAN', 'N')", "@ID", participant.Item1, "@ROLE", participant.Item2);
				Exec("INSERT INTO WFPARTICIPANT_MAPTO (ID_PARTICIPANT, NUM_MAPTO, MAPTO, ID_USER) VALUES (@ID, 1, 'USERS', 1)", "@ID", participant.Item1);
				Exec("INSERT INTO WFPROCESS_PARTICIPANT (ID_PROCESS, ID_PARTICIPANT, ID_PARTICIPANT_ROLE, COMMENTS_PERMISSIONS) VALUES (@P, @ID, @ROLE, 'RW')", "@ID", participant.Item1, "@ROLE", participant.Item2);
			}
			// Two data items: AMOUNT, which StartRequest passes in as 150, and DECISION, which the
			// completion test writes.
			foreach (var item in new[] { (data, "AMOUNT", "NUMERIC"), (data + 1, "DECISION", "TEXT") }) {
				Exec("INSERT INTO WFRELDATA (ID_RELDATA, ID_PROCESS, NAME, ID_DATATYPE) VALUES (@D, @P, @NAME, @TYPE)", "@D", item.Item1, "@NAME", item.Item2, "@TYPE", item.Item3);
				Exec("INSERT INTO WFPROCESS_RELDATA (ID_PROCESS, ID_RELDATA) VALUES (@P, @D)", "@D", item.Item1);
			}
			// SUBMIT is filled in through a web form by the requester; REVIEW is done by hand.
			foreach (var activity in new[] { (1, "SUBMIT", "APPLICATION", requester, (object)form, "PUSH_AUTO_INITIATOR"), (2, "REVIEW", "MANUAL", actor, DBNull.Value, "PUSH_AUTO_HUMAN") })
				Exec("INSERT INTO WFACTIVITY (ID_PROCESS, ID_ACTIVITY, NAME, DESCRIPTION, ID_ACTIVITY_TYPE, ID_PARTICIPANT, ID_APPLICATION, ID_ASSIGN_TYPE, DISP_ORDER) VALUES (@P, @A, @NAME, @NAME, @TYPE, @PART, @APP, @ASSIGN, @A)",
					"@A", activity.Item1, "@NAME", activity.Item2, "@TYPE", activity.Item3, "@PART", activity.Item4, "@APP", activity.Item5, "@ASSIGN", activity.Item6);
			// Maps SUBMIT's outgoing DECISION parameter onto the DECISION data item, which the
			// completion test then expects to find in the instance context.
			Exec("INSERT INTO WFACTIVITY_PARAM (ID_PROCESS, ID_ACTIVITY, PARAM, DIRECTION, MAPTO, ID_RELDATA) VALUES (@P, 1, 'DECISION', 'OUT', 'RELDATA', @D)", "@D", data + 1);
			// The only transition, from SUBMIT to REVIEW.
			Exec("INSERT INTO WFPROCESS_TRANSITION (ID_PROCESS, ID_TRANSITION, ID_PROCESS_FROM, ID_ACTIVITY_FROM, ID_PROCESS_TO, ID_ACTIVITY_TO) VALUES (@P, 1, @P, 1, @P, 2)");

			// web/ is found two levels above the test output directory.
			string web = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "web"));
			// Directories are created first, so every file copy below has its target folder.
			foreach (string directory in Directory.GetDirectories(web, "*", SearchOption.AllDirectories))
				Directory.CreateDirectory(site + directory.Substring(web.Length));
			// Debug symbol and log files are left out of the copy.
			foreach (string file in Directory.GetFiles(web, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".pdb") && !f.EndsWith(".log")))
				File.Copy(file, site + file.Substring(web.Length), true);
			// CreateApplicationHost loads SiteHost in the new domain from the site's bin, so the
			// test assembly must be copied there. This copy has no overwrite flag and throws if a
			// file of that name is already present.
			File.Copy(typeof(SiteHost).Assembly.Location, Path.Combine(site, "bin", Path.GetFileName(typeof(SiteHost).Assembly.Location)));
			string config = File.ReadAllText(Path.Combine(web, "web.config"));
			// Every connectionString attribute is pointed at the test database.
			config = Regex.Replace(config, "connectionString=\"[^\"]*\"", "connectionString=\"" + TestDatabase.ConnectionString + "\"");
			// Pages and App_GlobalResources compile against the bin assemblies but the two that
			// define types mscorlib defines (CS1685, an error in the resources build).
			string assemblies = string.Concat(Directory.GetFiles(Path.Combine(web, "bin"), "*.dll").Select(Path.GetFileNameWithoutExtension)
				.Where(name => name != "System.Memory" && name != "System.Threading.Tasks.Extensions").Select(name => "<add assembly=\"" + name + "\" />"));
			// Only a self-closing compilation element is matched. Its attributes are kept, and its
			// assembly list becomes a removal of all inherited assemblies followed by the bin
			// assemblies.
			config = Regex.Replace(config, "<compilation ([^>]*) />", "<compilation $1><assemblies><remove assembly=\"*\" />" + assemblies + "</assemblies></compilation>");
			File.WriteAllText(Path.Combine(site, "web.config"), config);
			// Starts the site's application domain; host is a proxy into it.
			host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
		}

		[OneTimeTearDown]
		public void Stop() {
			// Subquery for this process's instances, so each instance's child rows are deleted
			// before the instances themselves.
			string requests = "SELECT ID_PROCESS_INST FROM WFPROCESS_INST WHERE ID_PROCESS=" + processId;
			foreach (string table in new[] { "WFACTIVITY_INST_RELDATA", "WFPROCESS_INST_RELDATA", "WFACTIVITY_INST", "WFPROCESS_INST_COMMENT" })
				db.ExecuteNonQueryDirect("DELETE FROM " + table + " WHERE ID_PROCESS_INST IN (" + requests + ")");
			db.ExecuteNonQueryDirect("DELETE FROM WFPROCESS_INST WHERE ID_PROCESS=" + processId);
			db.ExecuteNonQueryDirect("DELETE FROM WFDELEGATE WHERE ID_PROCESS=" + processId);
			db.ExecuteNonQueryDirect("DELETE FROM USERS_VIEWS WHERE FILTER_ID_PROCESS=" + processId);
			// Definition tables are deleted in order from dependents up to WFPROCESS itself.
			foreach (string table in new[] { "WFPROCESS_TRANSITION", "WFACTIVITY_PARAM", "WFACTIVITY", "WFPROCESS_RELDATA", "WFRELDATA", "WFPROCESS_PARTICIPANT", "WFPARTICIPANT", "WFPROCESS" })
				db.ExecuteNonQueryDirect("DELETE FROM " + table + " WHERE ID_PROCESS=" + processId);
			db.ExecuteNonQueryDirect("DELETE FROM WFAPPLICATION WHERE ID_APPLICATION=" + form);
			db.ExecuteNonQueryDirect("DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT IN (" + requester + "," + actor + ")");
			// The global list is found by the process name that GlobalListIsReturned gave it; its
			// items go first.
			Exec("DELETE FROM WFLIST_ITEMS WHERE ID_LIST IN (SELECT ID_LIST FROM WFLIST WHERE NAME=@NAME)", "@NAME", processName);
			Exec("DELETE FROM WFLIST WHERE NAME=@NAME", "@NAME", processName);
			// The group and the two users are matched by the fixed names the tests and Start use.
			db.ExecuteNonQueryDirect("DELETE FROM USERS_GROUPS WHERE ID_GROUP IN (SELECT ID_GROUP FROM GROUPS WHERE GROUPNAME='ws_group')");
			db.ExecuteNonQueryDirect("DELETE FROM GROUPS WHERE GROUPNAME='ws_group'");
			db.ExecuteNonQueryDirect("DELETE FROM USERS WHERE USERNAME IN ('ws_outsider', 'ws_created')");
			Directory.Delete(site, true);
		}

		private void Exec(string sql, params object[] nameValues) {
			Hashtable parameters = new Hashtable { { "@P", processId }, { "@U", outsider } };
			for (int i = 0; i < nameValues.Length; i += 2)
				parameters[nameValues[i]] = nameValues[i + 1];
			db.ExecuteNonQuery(sql, parameters);
		}

		/// <summary>Calls a web method over SOAP as the user; the result element, or the fault's text thrown.</summary>
		private XmlElement Soap(string user, string password, string method, params object[] nameValues) {
			// The method element is in the service namespace, so its parameter children inherit
			// that namespace.
			StringBuilder body = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + method + " xmlns=\"" + Ns + "\">");
			for (int i = 0; i < nameValues.Length; i += 2)
				body.Append("<" + nameValues[i] + ">" + SecurityElement.Escape(nameValues[i + 1] is bool b ? (b ? "true" : "false") : Convert.ToString(nameValues[i + 1])) + "</" + nameValues[i] + ">");
			body.Append("</" + method + "></soap:Body></soap:Envelope>");
			// SOAPAction is the namespace and the method in quotes, e.g.
			// "…/services/StartProcess"; the credentials go as HTTP Basic.
			string[] response = host.Send(Page, string.Empty, "POST", "text/xml; charset=utf-8", "\"" + Ns + "/" + method + "\"",
				"Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)), body.ToString());
			XmlDocument document = new XmlDocument();
			try {
				// A body that isn't XML, such as an error page, is thrown with the status in
				// front.
				document.LoadXml(response[1]);
			} catch (XmlException) {
				throw new InvalidOperationException(response[0] + " " + response[1]);
			}
			// A SOAP fault becomes an exception carrying only the faultstring text, which the
			// refusal test matches.
			XmlNodeList fault = document.GetElementsByTagName("faultstring");
			if (fault.Count > 0)
				throw new InvalidOperationException(fault[0].InnerText);
			// The result is the methodResult element in the service namespace, or null when the
			// response has none.
			return (XmlElement)document.GetElementsByTagName(method + "Result", Ns)[0];
		}

		private XmlElement Admin(string method, params object[] nameValues) => Soap("admin", "Selnotec-admin1", method, nameValues);

		/// <summary>
		/// Builds a workflow context with one parameter; column names the value element, e.g.
		/// numericValue holding 150 for AMOUNT.
		/// </summary>
		private static string Context(string name, string dataType, string direction, string column, string value) =>
			$"<NewDataSet><parameter><name>{name}</name><dataType>{dataType}</dataType><direction>{direction}</direction><{column}>{value}</{column}></parameter></NewDataSet>";

		/// <summary>
		/// Starts a non-test instance with AMOUNT set to 150 and returns its id, parsed from the
		/// result text.
		/// </summary>
		private int StartRequest() => int.Parse(Admin("StartProcess", "processName", processName, "test", false, "context", Context("AMOUNT", "NUMERIC", "IN", "numericValue", "150")).InnerText);

		/// <summary>
		/// For each item element anywhere in the result, takes the text of its child named element,
		/// or null if the item has no such child.
		/// </summary>
		private static string[] Items(XmlElement list, string element) =>
			list.GetElementsByTagName("item").Cast<XmlElement>().Select(item => item[element]?.InnerText).ToArray();

		[Test]
		public void DescriptionIsServed() {
			// The WSDL query asks the .asmx for its description, sent as a GET with no body or
			// content type.
			string[] response = host.Send(Page, "WSDL", "GET", null, null, "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:Selnotec-admin1")), null);
			Assert.That(response[0], Is.EqualTo("200"));
			Assert.That(response[1], Does.Contain("<wsdl:operation name=\"GetProcessInstanceList\">"));
		}

		[Test]
		public void StartedRequestIsListedAndItsActionCompletedWithOutputData() {
			int request = StartRequest();

			// The guid of each in-progress instance holds its id.
			Assert.That(Items(Admin("GetProcessInstanceList", "query", "inprogress"), "guid"), Does.Contain(request.ToString()));
			// With an empty workflowContext, the returned context must still include AMOUNT's 150
			// from the start.
			Assert.That(Admin("GetProcessInstanceContext", "processInstanceId", request, "workflowContext", "").InnerText, Does.Contain("150"));

			// Activity instance 1 is completed with DECISION, the OUT parameter of SUBMIT.
			Admin("CompleteActivityInstance", "processInstanceId", request, "activityInstanceId", 1, "workflowContext", Context("DECISION", "TEXT", "OUT", "textValue", "approved"));

			Assert.That(Admin("GetProcessInstanceContext", "processInstanceId", request, "workflowContext", "").InnerText, Does.Contain("approved"));
			// Also checked in the database: the row for activity instance 1 must read closed.
			Assert.That(db.ExecuteScalar("SELECT ID_STATE FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@R AND ID_ACTIVITY_INST=1", new Hashtable { { "@R", request } }), Is.EqualTo("closed"));
		}

		[Test]
		public void CommentIsPostedAndListed() {
			int request = StartRequest();

			int number = int.Parse(Admin("PostProcessInstanceComment", "processInstanceId", request, "message", "Looks right").InnerText);

			// A comment guid joins the instance id and the comment number with a hyphen, e.g.
			// 12-1; the list must hold exactly one.
			Assert.That(Items(Admin("GetProcessInstanceCommentList", "processInstanceId", request), "guid"), Is.EqualTo(new[] { request + "-" + number }));
		}

		[Test]
		public void DelegationIsCreatedAndListed() {
			// Delegates the test process's actor participant to the outsider; Stop removes the
			// delegation by process id.
			int delegation = int.Parse(Admin("AddDelegation", "processId", processId, "participantId", actor, "delegateUserId", outsider).InnerText);

			Assert.That(Items(Admin("GetDelegationList"), "guid"), Does.Contain(delegation.ToString()));
		}

		[Test]
		public void SavedViewIsListed() {
			// Saved directly through ViewsListManager with the process as its filter, so Stop
			// finds it by FILTER_ID_PROCESS.
			new ViewsListManager(db).SaveView(1, processName + " view", "ADVANCED_SEARCH_LIST", string.Empty, processId, true, false, null);

			Assert.That(Items(Admin("GetViewList"), "title"), Does.Contain(processName + " view"));
		}

		[Test]
		public void UserIsCreatedAndAddedToAGroup() {
			Admin("CreateGroup", "groupDefinition", "<Group><Name>ws_group</Name><Directory><Name>SELNOTEC</Name></Directory></Group>");
			// The user is created in the same directory the group was just created in.
			int user = int.Parse(Admin("CreateUser", "userDefinition", "<User><Username>ws_created</Username><LastName>Created</LastName><Password>Created-pass1</Password><Directory><Name>SELNOTEC</Name></Directory></User>").InnerText);

			// the new user has the default profile of web.config, which GetUser reads back
			StringAssert.Contains("<Username>ws_created</Username>", Admin("GetUser", "username", "ws_created", "filterFields", "").InnerText);
			Admin("AddUsersToGroup", "groupName", "ws_group", "usersDefinition", "<Users><User><Username>ws_created</Username></User></Users>");

			// Membership is confirmed by joining the user's groups in the database.
			Assert.That(db.ExecuteScalar("SELECT G.GROUPNAME FROM USERS_GROUPS UG, GROUPS G WHERE UG.ID_GROUP=G.ID_GROUP AND UG.ID_USER=@U", new Hashtable { { "@U", user } }), Is.EqualTo("ws_group"));
		}

		[Test]
		public void GlobalListIsReturned() {
			ListsManager lists = new ListsManager(db);
			// The CSV rows are column names, then column types, then one data row.
			WfgList list = lists.ExtractListFromCsv("\"Code\",\"Label\"\n\"TEXT\",\"TEXT\"\n\"A\",\"Apple\"\n");
			// Named after the process so Stop can delete it by name.
			list.Name = processName;
			list.LastUpdateUserId = 1;
			lists.SaveList(list, CultureInfo.InvariantCulture);

			Assert.That(Admin("GetGlobalList", "listName", processName, "filterFields", "").InnerText, Does.Contain("Apple"));
		}

		[Test]
		public void CallerOutsideTheAllowedUsersIsRefused() {
			// ws_outsider is a seeded user but is not among the allowed users, so the call must
			// come back as a fault with that wording.
			Assert.That(() => Soap("ws_outsider", "Outsider-pass1", "CreateUser", "userDefinition", "<User><Username>ws_created</Username></User>"),
				Throws.InvalidOperationException.With.Message.Contains("not part of the allowed users"));
		}
	}
}
