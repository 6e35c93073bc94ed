using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using DalviVio.My.Data;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Tests.Engine;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Tests.Applications {
	/// <summary>
	/// Each built-in workflow application runs through the engine: the COMPUTE action of the engine's test process
	/// is pointed at the application's WFAPPLICATION row, its parameters map to process data of the same names, a
	/// request is submitted with the IN values in its data, and the application's OUT values are read back from the
	/// request's data. Outside services are a local HTTP responder that the site's web.config points at.
	/// </summary>
	[TestFixture]
	public class ApplicationsTests {
		private EngineTestProcess process;
		private WorkflowUserIdentity user;
		private WorkflowsManager manager;
		private readonly Dictionary<string, int> dataIds = new Dictionary<string, int>();
		private int requestId;
		private HttpListener listener;
		private string responderUrl, reply, lastRequest;
		private int replyStatus = 200;

		[OneTimeSetUp]
		public void Start() {
			process = new EngineTestProcess();
			process.Load();
			user = new WorkflowUserIdentity(process.UserId, process.Db);
			manager = new WorkflowsManager(process.Settings);
			responderUrl = "http://127.0.0.1:" + FreePort() + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(responderUrl);
			listener.Start();
			new Thread(Respond) { IsBackground = true }.Start();
			string configPath = Path.Combine(process.SitePath, "web.config");
			File.WriteAllText(configPath, File.ReadAllText(configPath).Replace("<appSettings>", "<appSettings>"
				+ "<add key=\"SendMessageApiUrl\" value=\"" + responderUrl + "sms\" /><add key=\"SendMessageProvider\" value=\"TWILIO\" />"
				+ "<add key=\"DocuSignClientId\" value=\"client-1\" /><add key=\"DocuSignUserGuid\" value=\"user-1\" />"));
		}

		[OneTimeTearDown]
		public void Stop() {
			listener.Close();
			process.Db.ExecuteNonQuery("DELETE FROM WFCATEGORY WHERE ID_CATEGORY >= 9100 AND ID_CATEGORY < 9200", new Hashtable());
			Directory.Delete(process.SitePath, true);
		}

		/// <summary>A local port that nothing listens on.</summary>
		private static int FreePort() {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Respond() {
			while (listener.IsListening) {
				HttpListenerContext http;
				try {
					http = listener.GetContext();
				} catch (Exception) {
					return;
				}
				using (StreamReader body = new StreamReader(http.Request.InputStream)) {
					lastRequest = http.Request.HttpMethod + " " + http.Request.Url.AbsolutePath + " " + http.Request.Headers["Authorization"] + " " + body.ReadToEnd();
				}
				byte[] bytes = Encoding.UTF8.GetBytes(reply);
				http.Response.ContentType = "application/json";
				http.Response.StatusCode = replyStatus;
				http.Response.OutputStream.Write(bytes, 0, bytes.Length);
				http.Response.Close();
			}
		}

		/// <summary>An application parameter mapped to the process data of its name: a string is TEXT, a double NUMERIC, a FileInfo a FILE; a null value is an empty TEXT OUT parameter.</summary>
		private static (string Name, object Value, string Direction) P(string name, object value, string direction = "IN") {
			return (name, value, value == null ? "OUT" : direction);
		}

		/// <summary>
		/// Points COMPUTE at the application with the given parameters, submits a request whose data holds the IN
		/// and INOUT values, and returns the request's data afterwards.
		/// </summary>
		private ContextParameters Run(string applicationName, params (string Name, object Value, string Direction)[] parameters) {
			Hashtable activity = new Hashtable { { "@ID_PROCESS", process.ProcessId }, { "@ID_ACTIVITY", EngineTestProcess.Compute }, { "@NAME", applicationName } };
			process.Db.ExecuteNonQuery("UPDATE WFACTIVITY SET ID_APPLICATION=(SELECT ID_APPLICATION FROM WFAPPLICATION WHERE NAME=@NAME) WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY", activity);
			process.Db.ExecuteNonQuery("DELETE FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY", activity);
			DataSet context = ContextHelper.GetEmptyContext();
			context.Tables["parameter"].Rows.Add("AMOUNT", "NUMERIC", "IN", null, 5000.0);
			foreach (var parameter in parameters) {
				FileInfo file = parameter.Value as FileInfo;
				string dataType = file != null ? "FILE" : parameter.Value is double ? "NUMERIC" : "TEXT";
				if (!dataIds.ContainsKey(parameter.Name)) dataIds[parameter.Name] = process.Data(parameter.Name, dataType);
				process.Param(EngineTestProcess.Compute, parameter.Name, parameter.Direction, dataIds[parameter.Name]);
				if (parameter.Direction != "OUT") {
					context.Tables["parameter"].Rows.Add(parameter.Name, dataType, parameter.Direction, parameter.Value as string, parameter.Value as double?, null,
						file?.Name, null, null, null, null, null, file?.FullName);
				}
			}
			requestId = manager.CreateRequest(process.ProcessId, user, user);
			int submitId = DataAccess.GetInt32FieldValue(manager.GetAction(requestId, "SUBMIT"), "ID_ACTIVITY_INST");
			manager.StartAction(requestId, submitId, user);
			manager.UpdateRequestDataset(requestId, context, user);
			manager.CompleteAction(requestId, submitId, user);
			return new ContextParameters(manager.GetRequestContext(requestId).GetXml());
		}

		/// <summary>The error that the application's action was closed with.</summary>
		private string RunError(string applicationName, params (string Name, object Value, string Direction)[] parameters) {
			Run(applicationName, parameters);
			return HttpUtility.HtmlDecode((string)manager.GetAction(requestId, "COMPUTE")["APP_ERROR_MSG"]);
		}

		private FileInfo WriteFile(string name, string text) {
			string path = Path.Combine(process.SitePath, name);
			File.WriteAllText(path, text);
			return new FileInfo(path);
		}

		[Test]
		public void XmlToDatabaseInsertsOneRowPerLoopedNode() {
			FileInfo xml = WriteFile("categories.xml", "<categories><category><id>9101</id><name>North</name></category><category><id>9102</id><name>O'Hara</name></category></categories>");
			Run("XMLTODATABASE", P("XML", xml), P("TRANSACTION", "CATEGORIES"), P("TRANSACTIONS_TEXT",
				"<transactions><transaction name=\"CATEGORIES\"><databases><database connectionstringname=\"MainDbSource\" transaction=\"Y\">"
				+ "<command loop=\"Y\" xpath=\"/categories/category/\">INSERT INTO WFCATEGORY (ID_CATEGORY, NAME) VALUES ({XPATH:id}, '{XPATH:name}')</command>"
				+ "</database></databases></transaction></transactions>"));
			DataSet rows = process.Db.ExecuteQuery("SELECT NAME FROM WFCATEGORY WHERE ID_CATEGORY IN (9101, 9102) ORDER BY ID_CATEGORY", new Hashtable(), "C");
			Assert.That(rows.Tables[0].Rows.Count, Is.EqualTo(2));
			Assert.That(rows.Tables[0].Rows[1]["NAME"], Is.EqualTo("O'Hara"));
		}

		[Test]
		public void XmlToDatabaseTakesAnUnquotedXmlValueAsAValue() {
			FileInfo xml = WriteFile("north.xml", "<categories><category><id>9104</id><name>North East</name></category></categories>");
			Run("XMLTODATABASE", P("XML", xml), P("TRANSACTION", "UNQUOTED"), P("TRANSACTIONS_TEXT",
				"<transactions><transaction name=\"UNQUOTED\"><databases><database connectionstringname=\"MainDbSource\" transaction=\"Y\">"
				+ "<command loop=\"Y\" xpath=\"/categories/category/\">INSERT INTO WFCATEGORY (ID_CATEGORY, NAME) VALUES ({XPATH:id}, {XPATH:name})</command>"
				+ "<command>INSERT INTO WFCATEGORY (ID_CATEGORY, NAME) VALUES (9105, {XPATH::/categories/category/name})</command>"
				+ "</database></databases></transaction></transactions>"));
			DataSet rows = process.Db.ExecuteQuery("SELECT NAME FROM WFCATEGORY WHERE ID_CATEGORY IN (9104, 9105)", new Hashtable(), "C");
			Assert.That(rows.Tables[0].Rows.Cast<DataRow>().Select(r => r["NAME"]), Is.EqualTo(new[] { "North East", "North East" }));
		}

		[Test, SetCulture("fr-FR")]
		public void XmlToDatabaseWritesAFractionalParameterWithADecimalPoint() {
			Run("XMLTODATABASE", P("XML", WriteFile("empty.xml", "<categories />")), P("RATE", 2.5), P("TRANSACTION", "RATE"), P("TRANSACTIONS_TEXT",
				"<transactions><transaction name=\"RATE\"><databases><database connectionstringname=\"MainDbSource\" transaction=\"Y\">"
				+ "<command>INSERT INTO WFCATEGORY (ID_CATEGORY, NAME) VALUES (9103, {PARAM:RATE})</command></database></databases></transaction></transactions>"));
			Assert.That(process.Db.ExecuteScalar("SELECT NAME FROM WFCATEGORY WHERE ID_CATEGORY = 9103"), Is.EqualTo("2.5"));
		}

		[Test]
		public void XmlTransWritesTheTransformedResultFile() {
			FileInfo xml = WriteFile("names.xml", "<names><name>Ada</name><name>Alan</name></names>");
			FileInfo xslt = WriteFile("names.xslt", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/>"
				+ "<xsl:template match=\"/\"><xsl:for-each select=\"names/name\"><xsl:value-of select=\".\"/>;</xsl:for-each></xsl:template></xsl:stylesheet>");
			ContextParameters result = Run("XMLTRANS", P("XML", xml), P("XSLT", xslt), P("RESULT", new FileInfo("result"), "OUT"),
				P("RESULT_FILEEXT", "txt"), P("RESULT_MIMETYPE", "text/plain"));
			ContextFileReference file = (ContextFileReference)result["RESULT"].Value;
			Assert.That(file.ContentType, Is.EqualTo("text/plain"));
			Assert.That(File.ReadAllText(file.Path), Is.EqualTo("Ada;Alan;"));
		}

		[Test]
		public void MergeFormCopiesTheListedFieldsOfEachSource() {
			FileInfo target = WriteFile("target.xml", "<NewDataSet><Table1><AMOUNT>1</AMOUNT><NOTE>keep</NOTE></Table1></NewDataSet>");
			FileInfo source = WriteFile("source.xml", "<NewDataSet><Table1><AMOUNT>7</AMOUNT><NOTE>drop</NOTE></Table1></NewDataSet>");
			ContextParameters result = Run("MERGEFORM", P("FORM_DATA", target, "INOUT"), P("FORM_DATA_SOURCE1", source), P("FORM_FIELDS_MERGE1", "AMOUNT"));
			DataSet merged = new DataSet();
			merged.ReadXml(((ContextFileReference)result["FORM_DATA"].Value).Path);
			Assert.That(merged.Tables["Table1"].Rows[0]["AMOUNT"].ToString(), Is.EqualTo("7"));
			Assert.That(merged.Tables["Table1"].Rows[0]["NOTE"], Is.EqualTo("keep"));
		}

		[Test]
		public void GetUsersFromDirListsTheMatchingUsersOfTheDefaultDirectory() {
			ContextParameters result = Run("GETUSERSFROMDIR", P("QUERY1_CMD", "USERNAME LIKE 'adm%'"), P("RESULT_LIST", null), P("RESULT_LIST_EMAIL", null), P("RESULT_COUNT", null));
			Assert.That(result["RESULT_LIST"].Value, Is.EqualTo("admin"));
			Assert.That(result["RESULT_LIST_EMAIL"].Value, Is.EqualTo("admin@localhost"));
			Assert.That(result["RESULT_COUNT"].Value, Is.EqualTo("1"));
		}

		[Test]
		public void GetUsersFromDirTakesTheDefaultDirectoryForEachQueryWithoutOne() {
			ContextParameters result = Run("GETUSERSFROMDIR", P("QUERY1_CMD", "USERNAME LIKE 'adm%'"), P("QUERY1_DIR", "SELNOTEC"),
				P("QUERY2_CMD", "USERNAME LIKE 'adm%'"), P("QUERY2_DIR", ""), P("QUERY2_RESULT_COUNT", null));
			Assert.That(result["QUERY2_RESULT_COUNT"].Value, Is.EqualTo("1"));
			result = Run("GETUSERSFROMDIR", P("QUERY1_CMD", "USERNAME LIKE 'adm%'"), P("QUERY2_CMD", "USERNAME LIKE 'adm%'"), P("QUERY2_DIR", "SELNOTEC"), P("QUERY1_RESULT_COUNT", null));
			Assert.That(result["QUERY1_RESULT_COUNT"].Value, Is.EqualTo("1"));
		}

		[Test]
		public void ExecSqlSelectFillsTheResultRowParameters() {
			ContextParameters result = Run("EXECSQL", P("CONNECTION_NAME", "MainDbSource"), P("QUERY", "SELECT USERNAME, EMAIL FROM USERS WHERE ID_USER = @ID"),
				P("@ID", 1.0), P("RESULT_ROW_USERNAME", null), P("RESULT_ROW1_EMAIL", null), P("RESULT_CSV", null));
			Assert.That(result["RESULT_ROW_USERNAME"].Value, Is.EqualTo("admin"));
			Assert.That(result["RESULT_ROW1_EMAIL"].Value, Is.EqualTo("admin@localhost"));
			StringAssert.Contains("admin@localhost", (string)result["RESULT_CSV"].Value);
		}

		[Test]
		public void RestApiClientPostsTheInParametersAndMapsTheJsonReply() {
			reply = "{\"order\":{\"id\":\"A-17\"},\"lines\":[{\"qty\":3}]}";
			ContextParameters result = Run("RESTAPICLIENT", P("APP_URL", responderUrl + "orders/{KIND}"), P("APP_URL_KIND", "new"), P("APP_METHOD", "POST"),
				P("APP_AUTH_BEARER_TOKEN", "t0k"), P("CUSTOMER", "Ada"), P("APP_RESPONSE_STATUS", null), P("order.id", null), P("QTY__JSONPATH", "$.lines[0].qty", "INOUT"), P("QTY", null));
			Assert.That(lastRequest, Does.StartWith("POST /orders/new Bearer t0k {").And.Contains("\"CUSTOMER\": \"Ada\"").And.Not.Contains("APP_"));
			Assert.That(result["APP_RESPONSE_STATUS"].Value, Is.EqualTo("200"));
			Assert.That(result["order.id"].Value, Is.EqualTo("A-17"));
			Assert.That(result["QTY"].Value, Is.EqualTo("3"));
		}

		[Test]
		public void OlderSendHttpPostPostsTheInParametersAndSkipsTheArraysOfTheJsonReply() {
			// SENDHTTPPOST pointed at 026's older assembly, by its file in the site's bin folder.
			string dll = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "web", "bin", "Selnotec.Workflow.Applications.SendHttpPost.dll"));
			string point = "UPDATE WFAPPLICATION SET ASSEMBLY=@ASSEMBLY, CLASS=@CLASS, WEBMETHOD=@WEBMETHOD WHERE NAME='SENDHTTPPOST'";
			process.Db.ExecuteNonQuery(point, new Hashtable { { "@ASSEMBLY", dll }, { "@CLASS", "Selnotec.Workflow.Applications.SendHttpPost.SendHttpPost" }, { "@WEBMETHOD", "Send" } });
			try {
				reply = "{\"order\":{\"lines\":[{\"qty\":1},{\"qty\":2}],\"id\":\"A-17\"}}";
				ContextParameters result = Run("SENDHTTPPOST", P("APP_URL", responderUrl + "orders"), P("CUSTOMER", "Ada"), P("APP_RESPONSE_STATUS", null), P("order.id", null));
				Assert.That(lastRequest, Does.StartWith("POST /orders ").And.Contains("\"CUSTOMER\": \"Ada\""));
				Assert.That(result["APP_RESPONSE_STATUS"].Value, Is.EqualTo("200"));
				Assert.That(result["order.id"].Value, Is.EqualTo("A-17"));
				Assert.That(RunError("SENDHTTPPOST", P("CUSTOMER", "Ada")), Does.Contain("APP_URL missing from the process context."));
				replyStatus = 201;
				Assert.That(Run("SENDHTTPPOST", P("APP_URL", responderUrl + "orders"), P("order.id", null))["order.id"].Value, Is.EqualTo("A-17"));
			} finally {
				replyStatus = 200;
				process.Db.ExecuteNonQuery(point, new Hashtable { { "@ASSEMBLY", "Selnotec.Workflow.Applications" }, { "@CLASS", "Selnotec.Workflow.Applications.RestApiClient.RestApiClient" }, { "@WEBMETHOD", "SendHttpPost" } });
			}
		}

		[Test]
		public void RestApiClientSendsAnAcceptHeader() {
			reply = "{}";
			ContextParameters result = Run("RESTAPICLIENT", P("APP_URL", responderUrl + "ping"), P("APP_HEADER_Accept", "application/json"), P("APP_RESPONSE_STATUS", null));
			Assert.That(result["APP_RESPONSE_STATUS"].Value, Is.EqualTo("200"));
		}

		[Test]
		public void JsonToDataFillsTheOutParametersOnly() {
			ContextParameters result = Run("JSONTODATA", P("JSON_CONTENT", "{\"a\":{\"b\":\"x\",\"n\":2.5},\"c\":\"in\"}"), P("a.b", null), P("a.n", 0.0, "OUT"), P("c", "kept"));
			Assert.That(result["a.b"].Value, Is.EqualTo("x"));
			Assert.That(result["a.n"].Value, Is.EqualTo(2.5));
			Assert.That(result["c"].Value, Is.EqualTo("kept"));
		}

		[Test]
		public void JsonToDataKeepsThePathOfAPropertyAfterAnArrayOfObjects() {
			ContextParameters result = Run("JSONTODATA", P("JSON_CONTENT", "{\"a\":{\"l\":[{\"x\":1}],\"b\":\"y\"}}"), P("a.b", null));
			Assert.That(result["a.b"].Value, Is.EqualTo("y"));
		}

		[Test]
		public void SendMessagePostsTheSmsToTheAccountAndKeepsTheMessageSid() {
			reply = "{\"sid\":\"SM1\",\"date_created\":\"now\",\"to\":\"+15550001\",\"from\":\"+15550002\",\"body\":\"Hi\",\"status\":\"queued\"}";
			ContextParameters result = Run("SENDMESSAGE", P("BODY", "Hi"), P("TO", "15550001"), P("FROM", "+15550002"), P("ACCOUNT_SID", "AC1"), P("AUTH_TOKEN", "abc"), P("MESSAGE_SID", null));
			Assert.That(lastRequest, Is.EqualTo("POST /sms/AC1/Messages.json Basic QUMxOmFiYw== To=%2B15550001&From=%2B15550002&Body=Hi"));
			Assert.That(result["MESSAGE_SID"].Value, Is.EqualTo("SM1"));
		}

		[Test]
		public void MissingRequiredParametersReportTheApplicationsError() {
			Assert.That(RunError("JSONTODATA", P("OTHER", "x")), Does.Contain("ArgumentException: Invalid Context parameter. JSON_CONTENT parameter not found."));
			Assert.That(RunError("EXECSQL", P("QUERY", "SELECT 1")), Does.Contain("ArgumentException: Missing parameter 'CONNECTION_NAME'"));
			Assert.That(RunError("SENDMESSAGE", P("TO", "1")), Does.Contain("ArgumentException: Parameter BODY is missing."));
			Assert.That(RunError("DOCUSIGNSEND", P("SIGNER_NAME1", "Ada")), Does.Contain("ArgumentException: Missing parameter 'FILE1'"));
			// A key and servers given in the context, with no key file on disk and no server settings, take DocuSign on to its token request, which no server answers.
			string authServer = "127.0.0.1:" + FreePort();
			Assert.That(RunError("DOCUSIGNSEND", P("FILE1", WriteFile("contract.txt", "Sign here")), P("SIGNER_NAME1", "Ada"), P("SIGNER_EMAIL1", "ada@example.test"),
				P("DOCUSIGN_RSA_KEY", RsaPrivateKeyPem()), P("DOCUSIGN_AUTH_SERVER", authServer), P("DOCUSIGN_HOST_SERVER", "http://" + authServer)), Does.Contain("Error while requesting server"));
		}

		/// <summary>A new 2048-bit RSA key in PKCS#1 PEM, as DocuSign's key files hold it.</summary>
		private static string RsaPrivateKeyPem() {
			RSAParameters key = new RSACryptoServiceProvider(2048).ExportParameters(true);
			var body = new List<byte>();
			foreach (byte[] value in new[] { new byte[] { 0 }, key.Modulus, key.Exponent, key.D, key.P, key.Q, key.DP, key.DQ, key.InverseQ }) {
				byte[] integer = value[0] >= 0x80 ? new byte[] { 0 }.Concat(value).ToArray() : value;
				body.Add(2);
				body.AddRange(DerLength(integer.Length));
				body.AddRange(integer);
			}
			byte[] der = new byte[] { 0x30 }.Concat(DerLength(body.Count)).Concat(body).ToArray();
			return "-----BEGIN RSA PRIVATE KEY-----\n" + Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks) + "\n-----END RSA PRIVATE KEY-----\n";
		}

		private static byte[] DerLength(int length) {
			return length < 0x80 ? new[] { (byte)length } : length < 0x100 ? new byte[] { 0x81, (byte)length } : new byte[] { 0x82, (byte)(length >> 8), (byte)length };
		}
	}
}
