/*
 * Drives ServiceFacade as a host would, against the engine test process. API operations go through
 * DispatchAsync and e-form commands through InvokeAsync, and each payload is turned into
 * ExpandoObjects and object arrays first. Each result is read back as JSON. SetUp enables comments
 * in the site's web.config and opens the process to API access before the facade reads that
 * config, and every test then shares the one facade. Request ids are base64 global ids of the form
 * "Type:number", and the tests decode them to compare request numbers and to query the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Text;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Tests.Engine;
using Selnotec.Workflow;

namespace Selnotec.Tests.Facade {
	/// <summary>The facade's resolvers through DispatchAsync and its e-form commands through InvokeAsync, over the engine's test process.</summary>
	[TestFixture]
	public class ServiceFacadeTests {
		/// <summary>
		/// The process and facade are shared by all tests, so data the tests add, such as requests,
		/// lists and categories, stays for the tests that run after them.
		/// </summary>
		private EngineTestProcess process;
		private ServiceFacade facade;
		/// <summary>
		/// The user name the facade resolves for the process's test user; it is used for the
		/// requester's own requests and actions.
		/// </summary>
		private string requester;

		[OneTimeSetUp]
		public void SetUp() {
			process = new EngineTestProcess();
			process.Load();
			string config = Path.Combine(process.SitePath, "web.config");
			// The setting is added before CreateProxyAsync reads the config, because the proxy
			// would otherwise run without portal comments and CommentIsAddedToRequest could not
			// add one.
			File.WriteAllText(config, File.ReadAllText(config).Replace("</appSettings>", "<add key=\"PortalEnableComments\" value=\"Y\" />\n</appSettings>"));
			requester = "engine_" + process.UserId;
			// Requests the API starts carry a context, which the engine accepts for API-accessible sub-processes only.
			process.Db.ExecuteNonQuery("UPDATE WFPROCESS SET SUBFLOW='Y', ACCESSLEVEL='API' WHERE ID_PROCESS=@ID", new Hashtable { { "@ID", process.ProcessId } });
			// Read/write comment permissions for the process participants let the requester
			// comment on the requests.
			process.Db.ExecuteNonQuery("UPDATE WFPROCESS_PARTICIPANT SET COMMENTS_PERMISSIONS='RW' WHERE ID_PROCESS=@ID", new Hashtable { { "@ID", process.ProcessId } });
			facade = new ServiceFacade();
			// The call blocks until the proxy is ready, so every test finds it set up.
			facade.CreateProxyAsync(Expando(new { configFilePath = config })).Wait();
		}

		[OneTimeTearDown]
		public void TearDown() => Directory.Delete(process.SitePath, true);

		/// <summary>
		/// Builds the base64 of UTF-8 "type:id1:id2…"; for example, GlobalId("Process", 12) encodes
		/// "Process:12". The tests decode request ids the same way and take the number after the
		/// first colon.
		/// </summary>
		private static string GlobalId(string type, params object[] ids) => Convert.ToBase64String(Encoding.UTF8.GetBytes(type + ":" + string.Join(":", ids)));

		/// <summary>A dictionary-backed payload, as the host hands over: objects become ExpandoObjects, arrays object[].</summary>
		private static object Expando(object value) {
			// Strings are returned before the IEnumerable check, because a string is also an
			// IEnumerable and would otherwise become an array of characters.
			if (value == null || value is string || value.GetType().IsPrimitive) return value;
			if (value is IEnumerable list) return list.Cast<object>().Select(Expando).ToArray();
			IDictionary<string, object> result = new ExpandoObject();
			// Each public property of an anonymous object becomes an Expando key, and its value is
			// converted recursively, so nested objects and arrays also reach the host shape.
			foreach (var property in value.GetType().GetProperties()) result[property.Name] = Expando(property.GetValue(value));
			return result;
		}

		/// <summary>The result as the host sends it back: JSON.</summary>
		private JToken Dispatch(string operation, object args, string user) =>
			JToken.FromObject(facade.DispatchAsync(operation, Expando(new { args, context = new { authUserName = user } })).GetAwaiter().GetResult());

		/// <summary>
		/// Each command runs as the requester. GetAwaiter().GetResult() rethrows the task's own
		/// exception instead of wrapping it in an AggregateException.
		/// </summary>
		private JToken Invoke(string command, object args) =>
			JToken.FromObject(facade.InvokeAsync(Expando(new { command, args, context = new { authUserName = requester } })).GetAwaiter().GetResult());

		/// <summary>
		/// The process is passed as a global id; the "id" returned is the request's global id.
		/// </summary>
		private string StartRequest() =>
			(string)Dispatch("createRequest", new { input = new { processId = GlobalId("Process", process.ProcessId) } }, requester)["id"];

		[Test]
		public void CancelledAssignmentGivesItsRequestNumber() {
			string requestId = StartRequest();
			int requestNumber = int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(requestId)).Split(':')[1]);
			JToken action = Dispatch("getActions", new { filter = new { @as = "ASSIGNEE", status = "OPEN" } }, requester)["responseList"].Single(a => (int)a["requestNumber"] == requestNumber);
			// The assignment is cancelled by "admin" in super-user mode rather than by its
			// assignee.
			JToken result = Dispatch("cancelActionAssignment", new { input = new { id = (string)action["id"], isSuperUserMode = true } }, "admin");
			Assert.That((int)result["requestNumber"], Is.EqualTo(requestNumber));
		}

		[Test]
		public void CancelledActionGivesItsRequestNumber() {
			// Adds an exception transition of type CANCEL from activity 1 to activity 3, so the
			// open first action can be cancelled.
			process.Db.ExecuteNonQuery("INSERT INTO WFPROCESS_TRANSITION (ID_PROCESS, ID_TRANSITION, ID_PROCESS_FROM, ID_ACTIVITY_FROM, ID_PROCESS_TO, ID_ACTIVITY_TO, ID_CONDITION_TYPE, ID_EXCEPTION_TYPE)" +
				" VALUES (@ID, 4, @ID, 1, @ID, 3, 'EXCEPTION', 'CANCEL')", new Hashtable { { "@ID", process.ProcessId } });
			StartRequest(); // a request before, so the request number differs from the action number 1
			string requestId = StartRequest();
			int requestNumber = int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(requestId)).Split(':')[1]);
			JToken action = Dispatch("getActions", new { filter = new { @as = "ASSIGNEE", status = "OPEN" } }, requester)["responseList"].Single(a => (int)a["requestNumber"] == requestNumber);
			JToken result = Dispatch("cancelAction", new { input = new { id = (string)action["id"] } }, requester);
			Assert.That((int)result["requestNumber"], Is.EqualTo(requestNumber));
		}

		[Test]
		public void StartedRequestReadsBack() {
			string id = StartRequest();
			JToken request = Dispatch("getRequest", new { id }, requester);
			Assert.That((string)request["requestId"], Is.EqualTo(id));
			Assert.That((string)request["instanceState"], Is.EqualTo("OPEN"));
		}

		[Test]
		public void MyActionIsListedAndCompleted() {
			string requestId = StartRequest();
			int requestNumber = int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(requestId)).Split(':')[1]);
			JToken page = Dispatch("getActions", new { filter = new { @as = "ASSIGNEE", status = "OPEN" } }, requester);
			JToken action = page["responseList"].Single(a => (int)a["requestNumber"] == requestNumber);
			Assert.That((string)action["name"], Does.EndWith("SUBMIT"));

			// Completing the action with only AMOUNT given is enough for its status to read back
			// as CLOSED.
			Dispatch("completeAction", new { input = new { id = (string)action["id"], parameters = new[] { new { name = "AMOUNT", numericValue = 5 } } } }, requester);
			Assert.That((string)Dispatch("getAction", new { id = (string)action["id"] }, requester)["status"], Is.EqualTo("CLOSED"));
		}

		[Test]
		public void LaunchableProcessIsListed() {
			// Page size 1 with Single() requires the test process to be the only process this
			// requester can launch.
			JToken page = Dispatch("getLaunchableProcesses", new { page = new { number = 1, size = 1 } }, requester);
			Assert.That((string)page["responseList"].Single()["name"], Is.EqualTo("ENGINE_TEST_" + process.ProcessId));
		}

		[Test]
		public void MyRequestIsListedWithItsStartDate() {
			string id = StartRequest();
			JToken request = Dispatch("getRequests", new { }, requester)["responseList"].Single(r => (string)r["requestId"] == id);
			// The start date is taken from the database and used as the reference for the API's
			// value.
			DateTime start = (DateTime)process.Db.ExecuteScalar("SELECT DATE_START FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID", new Hashtable { { "@ID", (int)request["instanceId"] } });
			// Only the first 19 characters are compared, up to the seconds, so any fractional
			// seconds or zone suffix in the API's text do not matter.
			Assert.That((string)request["dateStart"], Does.StartWith(start.ToString("yyyy-MM-dd'T'HH:mm:ss")));
		}

		[Test]
		public void FileDataOfTheRequestReadsBack() {
			// The file data is defined before the request starts, so the new request gets a
			// dataset for it; the insert below fills that dataset.
			int receipt = process.Data("RECEIPT", "FILE");
			string requestId = StartRequest();
			process.Db.ExecuteNonQuery("INSERT INTO WFDATASET_VALUE (ID_DATASET, NUM_VALUE, VALUE_FILE_NAME) SELECT ID_DATASET, 1, 'receipt.pdf' FROM WFPROCESS_INST_RELDATA WHERE ID_RELDATA=@D AND ID_PROCESS_INST=@R",
				new Hashtable { { "@D", receipt }, { "@R", int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(requestId)).Split(':')[1]) } });
			JToken data = Dispatch("getRequestDataset", new { requestId }, requester);
			Assert.That((string)data["responseList"].Single(d => (string)d["name"] == "RECEIPT")["filevalue"]["name"], Is.EqualTo("receipt.pdf"));
		}

		[Test]
		public void RequestDataReadsBackByItsId() {
			string requestId = StartRequest();
			JToken item = Dispatch("getRequestDataset", new { requestId }, requester)["responseList"].First();
			Assert.That((string)Dispatch("getRequestData", new { id = (string)item["id"] }, requester)["name"], Is.EqualTo((string)item["name"]));
		}

		[Test]
		public void FileDefaultOfProcessDataLinksToItsEntry() {
			int receipt = process.Data("DEFAULT_RECEIPT", "FILE");
			// New dataset id = highest existing id + 1000, with 1000 when the table is empty; for
			// example, a highest id of 57 gives 1057.
			int dataset = Convert.ToInt32(process.Db.ExecuteScalar("SELECT COALESCE(MAX(ID_DATASET), 0) + 1000 FROM WFDATASET", new Hashtable()));
			process.Db.ExecuteNonQuery("INSERT INTO WFDATASET (ID_DATASET, ID_DATATYPE) VALUES (@S, 'FILE')", new Hashtable { { "@S", dataset } });
			process.Db.ExecuteNonQuery("INSERT INTO WFDATASET_VALUE (ID_DATASET, NUM_VALUE, VALUE_FILE_NAME) VALUES (@S, 1, 'form.pdf')", new Hashtable { { "@S", dataset } });
			process.Db.ExecuteNonQuery("UPDATE WFPROCESS_RELDATA SET ID_DATASET_DEFAULT=@S WHERE ID_RELDATA=@D", new Hashtable { { "@S", dataset }, { "@D", receipt } });
			// The process data id joins the process id and the data id with "---" inside a
			// "ProcessData" global id.
			JToken data = Dispatch("getProcessData", new { id = GlobalId("ProcessData", process.ProcessId + "---" + receipt) }, "admin");
			// Requests started later would copy this default file, which has no content on disk.
			process.Db.ExecuteNonQuery("UPDATE WFPROCESS_RELDATA SET ID_DATASET_DEFAULT=NULL WHERE ID_RELDATA=@D", new Hashtable { { "@D", receipt } });
			// The download link must name the process data it serves.
			Assert.That((string)data["fileValue"]["downloadUrl"], Does.Contain("&ID_RELDATA=" + receipt + "&"));
		}

		[Test]
		public void CommentIsAddedToRequest() {
			string requestId = StartRequest();
			Dispatch("addComment", new { input = new { subjectId = requestId, message = "Please review" } }, requester);
			// The request had no comments before this one, so the total must be exactly 1.
			Assert.That((int)Dispatch("getCommentsByRequest", new { requestId }, requester)["totalCount"], Is.EqualTo(1));
		}

		[Test]
		public void AdministratorCreatesCategory() {
			// Eight characters from a new Guid keep the name unique across runs on the shared
			// database.
			string name = "FACADE_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			JToken result = Dispatch("createCategory", new { input = new { name, description = "Facade test" } }, "admin");
			int id = int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)result["Category"])).Split(':')[1]);
			// The stored name is compared without regard to case.
			Assert.That(process.Db.ExecuteScalar("SELECT NAME FROM WFCATEGORY WHERE ID_CATEGORY=@ID", new Hashtable { { "@ID", id } }), Is.EqualTo(name).IgnoreCase);
		}

		[Test]
		public void GlobalListReadsBack() {
			string name = "FACADE_LIST_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			string id = (string)Dispatch("createGlobalList", new { input = new { name } }, "admin")["insertedGlobalListId"];
			Assert.That((string)Dispatch("getGlobalList", new { id }, "admin")["name"], Is.EqualTo(name));
		}

		[Test]
		public void GlobalListsPageCountsEveryList() {
			string prefix = "FACADE_PAGE_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			foreach (string name in new[] { prefix + "_A", prefix + "_B" }) Dispatch("createGlobalList", new { input = new { name } }, "admin");
			// Filtering on the unique prefix leaves exactly the two new lists, so page 1 of size 1
			// must report a total of 2 and a next page.
			JToken page = Dispatch("getGlobalLists", new { filter = new { nameContains = prefix }, page = new { number = 1, size = 1 } }, "admin");
			Assert.That((int)page["totalCount"], Is.EqualTo(2));
			Assert.That((bool)page["hasNextPage"], Is.True);
		}

		[Test]
		public void ApplicationParametersArePaged() {
			// Page 2 with size 4 holds items 5 to 8 of the EFORMASPX parameters in the order the
			// facade returns them.
			JToken page = Dispatch("getApplicationParameters", new { name = "EFORMASPX", page = new { number = 2, size = 4 } }, "admin");
			Assert.That(page["responseList"].Select(p => (string)p["name"]), Is.EqualTo(new[] { "FORM_DRAFT", "FORM_FIELDS_HIDDEN", "FORM_FIELDS_READONLY", "FORM_FIELDS_REQUIRED" }));
			Assert.That((bool)page["hasNextPage"], Is.True);
		}

		[Test]
		public void UnauthorisedContextIsRefused() {
			// A call with no context and a call from an unknown user name are both refused with an
			// AuthenticationException.
			Assert.Throws<AuthenticationException>(() => facade.DispatchAsync("getViewer", Expando(new { args = new { } })).GetAwaiter().GetResult());
			Assert.Throws<AuthenticationException>(() => Dispatch("getViewer", new { }, "nobody_" + process.UserId));
		}

		[Test]
		public void EFormStartsProcessAndSavesForm() {
			// The e-form path starts the request itself, saves SIZE, and reads it back by the same
			// id.
			string id = (string)Invoke("StartProcess", new { input = new { processId = GlobalId("Process", process.ProcessId) } })["id"];
			Invoke("SaveForm", new { input = new { id, parameters = new[] { new { name = "SIZE", textValue = "LARGE" } } } });

			JToken data = Invoke("GetProcessInstanceData", new { id, requestId = id })["data"];
			Assert.That((string)data["responseList"].Single(d => (string)d["name"] == "SIZE")["value"], Is.EqualTo("LARGE"));
		}
	}
}
