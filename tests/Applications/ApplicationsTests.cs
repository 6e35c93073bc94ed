using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using DalviVio.My.Data;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Web.Services;

namespace Selnotec.Tests.Applications {
	/// <summary>
	/// Each built-in workflow application is called as the engine calls an ASSEMBLY application: its WFAPPLICATION
	/// row gives assembly, class and method, DynamicAssembly invokes the method with the context XML (with
	/// APP_CONFIG_PATH and APP_DATA_PATH added) and the returned XML is the new context. Outside services are a
	/// local HTTP responder that the configuration points at.
	/// </summary>
	[TestFixture]
	public class ApplicationsTests {
		private string dataPath;
		private string configPath;
		private HttpListener listener;
		private string responderUrl;
		private string reply;
		private string lastRequest;

		[OneTimeSetUp]
		public void Start() {
			dataPath = Path.Combine(Path.GetTempPath(), "selnotec-apps-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			responderUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener = new HttpListener();
			listener.Prefixes.Add(responderUrl);
			listener.Start();
			new Thread(Respond) { IsBackground = true }.Start();
			configPath = Path.Combine(dataPath, "web.config");
			File.WriteAllText(configPath, "<?xml version=\"1.0\"?><configuration><appSettings>"
				+ "<add key=\"SendMessageApiUrl\" value=\"" + responderUrl + "sms\" /><add key=\"SendMessageProvider\" value=\"TWILIO\" />"
				+ "</appSettings><connectionStrings><add name=\"MainDbSource\" providerName=\"" + TestDatabase.ProviderName
				+ "\" connectionString=\"" + TestDatabase.ConnectionString + "\" /></connectionStrings></configuration>");
		}

		[OneTimeTearDown]
		public void Stop() {
			listener.Close();
			new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString).ExecuteNonQuery("DELETE FROM WFCATEGORY WHERE ID_CATEGORY >= 9100 AND ID_CATEGORY < 9200", new Hashtable());
			Directory.Delete(dataPath, true);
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
				http.Response.OutputStream.Write(bytes, 0, bytes.Length);
				http.Response.Close();
			}
		}

		/// <summary>A context parameter: a string is TEXT, a double NUMERIC, a FileInfo a FILE; null value is an empty OUT parameter.</summary>
		private static object[] P(string name, object value, string direction = "IN") {
			return new[] { name, value, value == null ? "OUT" : direction };
		}

		private ContextParameters Run(string applicationName, params object[][] parameters) {
			DataSet application = new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString).ExecuteQuery(
				"SELECT ASSEMBLY, CLASS, WEBMETHOD FROM WFAPPLICATION WHERE NAME=@NAME AND ID_APP_TYPE='ASSEMBLY'", new Hashtable { { "@NAME", applicationName } }, "WFAPPLICATION");
			DataRow row = application.Tables[0].Rows[0];
			DataSet context = ContextHelper.GetEmptyContext();
			DataTable table = context.Tables["parameter"];
			foreach (object[] parameter in parameters) {
				DataRow p = table.NewRow();
				p["name"] = parameter[0];
				p["direction"] = parameter[2];
				if (parameter[1] is FileInfo file) {
					p["dataType"] = "FILE";
					p["fileName"] = file.Name;
					p["filePath"] = file.FullName;
				} else if (parameter[1] is double number) {
					p["dataType"] = "NUMERIC";
					p["numericValue"] = number;
				} else {
					p["dataType"] = "TEXT";
					p["textValue"] = (object)(string)parameter[1] ?? DBNull.Value;
				}
				table.Rows.Add(p);
			}
			table.Rows.Add("APP_CONFIG_PATH", "TEXT", "IN", configPath);
			table.Rows.Add("APP_DATA_PATH", "TEXT", "IN", dataPath);
			try {
				string returned = (string)DynamicAssembly.Invoke((string)row["ASSEMBLY"], (string)row["CLASS"], (string)row["WEBMETHOD"], new object[] { context.GetXml() }, false, null, null);
				return new ContextParameters(returned);
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			}
		}

		private FileInfo WriteFile(string name, string text) {
			string path = Path.Combine(dataPath, name);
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
			DataSet rows = new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString).ExecuteQuery(
				"SELECT NAME FROM WFCATEGORY WHERE ID_CATEGORY IN (9101, 9102) ORDER BY ID_CATEGORY", new Hashtable(), "C");
			Assert.That(rows.Tables[0].Rows.Count, Is.EqualTo(2));
			Assert.That(rows.Tables[0].Rows[1]["NAME"], Is.EqualTo("O'Hara"));
		}

		[Test]
		public void XmlTransWritesTheTransformedResultFile() {
			FileInfo xml = WriteFile("names.xml", "<names><name>Ada</name><name>Alan</name></names>");
			FileInfo xslt = WriteFile("names.xslt", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/>"
				+ "<xsl:template match=\"/\"><xsl:for-each select=\"names/name\"><xsl:value-of select=\".\"/>;</xsl:for-each></xsl:template></xsl:stylesheet>");
			ContextParameters result = Run("XMLTRANS", P("XML", xml), P("XSLT", xslt), P("RESULT", new FileInfo(Path.Combine(dataPath, "none.txt")), "OUT"),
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
		public void JsonToDataFillsTheOutParametersOnly() {
			ContextParameters result = Run("JSONTODATA", P("JSON_CONTENT", "{\"a\":{\"b\":\"x\",\"n\":2.5},\"c\":\"in\"}"), P("a.b", null), P("a.n", 0.0, "OUT"), P("c", "kept"));
			Assert.That(result["a.b"].Value, Is.EqualTo("x"));
			Assert.That(result["a.n"].Value, Is.EqualTo(2.5));
			Assert.That(result["c"].Value, Is.EqualTo("kept"));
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
			Assert.That(() => Run("JSONTODATA", P("OTHER", "x")), Throws.ArgumentException.With.Message.EqualTo("Invalid Context parameter. JSON_CONTENT parameter not found."));
			Assert.That(() => Run("EXECSQL", P("QUERY", "SELECT 1")), Throws.ArgumentException.With.Message.EqualTo("Missing parameter 'CONNECTION_NAME'"));
			Assert.That(() => Run("SENDMESSAGE", P("TO", "1")), Throws.ArgumentException.With.Message.EqualTo("Parameter BODY is missing."));
			Assert.That(() => Run("DOCUSIGNSEND", P("SIGNER_NAME1", "Ada")), Throws.ArgumentException.With.Message.EqualTo("Missing parameter 'FILE1'"));
		}
	}
}
