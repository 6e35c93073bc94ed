/*
 * Integration tests for process design that run against one shared database held by a
 * DesignTestContext, which is built once for the fixture. A helper builds a two-activity process:
 * it fills empty DataSets shaped from the real tables and passes them to the definitions manager.
 * Other tests build global lists and applications directly and read their rows back. Processes are
 * compared through a text rendering of their stored rows that uses names instead of ids, so a copy
 * with new ids can still compare equal. Each test adds the context's folder id to a name prefix of
 * its own, so tests sharing the database use distinct names.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using Selnotec.My.Collections;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Tests.Design {
	[TestFixture]
	public class ProcessDesignTests {
		/// <summary>
		/// Shared by every test. No test in this class deletes what it creates, so rows build up
		/// across tests within one run.
		/// </summary>
		private DesignTestContext context;

		/// <summary>
		/// Runs once before all tests, so every test sees the rows left by the tests that ran
		/// before it and must not expect an empty database.
		/// </summary>
		[OneTimeSetUp]
		public void SetUp() => context = new DesignTestContext();

		/// <summary>
		/// Builds a process named name with one NUMERIC data AMOUNT and a local HUMAN participant
		/// APPROVER. It adds two manual activities, SUBMIT (id 1) and APPROVE (id 2), both given to
		/// that participant, and one JS-conditioned transition from 1 to 2. It returns the new
		/// process id.
		/// </summary>
		private int CreateProcess(string name) {
			var definitions = new ProcessDefinitionsManager(context.Db);
			int processId = definitions.CreateProcess(new Hashtable { { "name", name }, { "description", "Design test" }, { "isBuiltInForm", false } }, context.Admin, null, context.FolderId, context.Settings);
			definitions.CreateProcessData(processId, "AMOUNT", "Amount", "NUMERIC", false, true, null, null, null, null, context.Settings);
			// The participant id is kept because both activity rows below refer to it through
			// ID_PARTICIPANT.
			int participantId = new ProcessParticipantsManager(context.Db).CreateLocalProcessParticipant(
				new Hashtable { { "name", "APPROVER" }, { "description", "Approver" }, { "type", "HUMAN" } }, context.Admin, processId, new[] { 1 }, null, null, null, context.Settings);

			// Rows added to this DataSet get the Added row state. Any column not set in Add stays
			// DBNull, so only the listed columns carry values.
			DataSet activities = Empty("WFACTIVITY", "ID_PROCESS, ID_ACTIVITY, NAME, DESCRIPTION, ID_PARTICIPANT, ID_APPLICATION, ID_ACTIVITY_TYPE, HELP, HELP_LINK, HELP_MAIL, LIMIT, ID_DURATION_UNIT, ID_ASSIGN_TYPE, ID_PROCESS_ASSIGN_AS, ID_ACTIVITY_ASSIGN_AS, ID_PROCESS_ASSIGN, ID_RELDATA_ASSIGN, ID_RELDATA_LIMIT, OVERDUE_DURATION, OVERDUE_DURATION_UNIT, DISP_ORDER, VISIBLE, NOTIFY_ASSIGN_TODO, NOTIFY_TODO, NOTIFY_DELAY, NOTIFY_CANCEL_ASSIGN, NOTIFY_ERROR_ASSIGN, DURATION_WORKHOUR, ID_EXEC_TYPE, SUBPROCESS, SUBPROCESS_VERSION, COMPLETE_ASYNC, SKIP_FIRST_DELAY, DIRECT_LOOP_HISTORY, SPLIT, ID_ACTIVITY_BLOCK");
			// Each activity id is reused as its DISP_ORDER, and DESCRIPTION is the lowercased
			// name, for example "submit".
			foreach (var (id, activityName) in new[] { (1, "SUBMIT"), (2, "APPROVE") })
				Add(activities, ("ID_PROCESS", processId), ("ID_ACTIVITY", id), ("NAME", activityName), ("DESCRIPTION", activityName.ToLowerInvariant()), ("ID_ACTIVITY_TYPE", "MANUAL"),
					("ID_PARTICIPANT", participantId), ("ID_ASSIGN_TYPE", "PUSH_AUTO_INITIATOR"), ("DISP_ORDER", id), ("VISIBLE", "Y"));
			definitions.UpdateActivity(activities);
			// Built the same way as the activities: an empty set with the transition table's
			// columns, holding one added row.
			DataSet transitions = Empty("WFPROCESS_TRANSITION", "ID_PROCESS, ID_TRANSITION, ID_PROCESS_FROM, ID_ACTIVITY_FROM, ID_PROCESS_TO, ID_ACTIVITY_TO, CONDITION, CONDITION_LANG, ID_CONDITION_TYPE, ID_EXCEPTION_TYPE");
			// Transition 1 goes from activity 1 (SUBMIT) to activity 2 (APPROVE) within the same
			// process. The condition names the data AMOUNT in angle brackets.
			Add(transitions, ("ID_PROCESS", processId), ("ID_TRANSITION", 1), ("ID_PROCESS_FROM", processId), ("ID_ACTIVITY_FROM", 1), ("ID_PROCESS_TO", processId), ("ID_ACTIVITY_TO", 2),
				("ID_CONDITION_TYPE", "CONDITION"), ("CONDITION", "<AMOUNT> > 100"), ("CONDITION_LANG", "JS"));
			definitions.UpdateProcessTransition(transitions);
			return processId;
		}

		/// <summary>
		/// WHERE 1=0 returns no rows but the full column schema, and the result table is named
		/// after table. Both table and columns are spliced into the SQL text, so callers pass only
		/// the literal strings of this class.
		/// </summary>
		private DataSet Empty(string table, string columns) => context.Db.ExecuteQuery($"SELECT {columns} FROM {table} WHERE 1=0", table);

		/// <summary>
		/// Appends one row to the first table of data and sets only the named columns. A column
		/// name that isn't in the table makes the DataRow indexer throw an ArgumentException.
		/// </summary>
		private static void Add(DataSet data, params (string Column, object Value)[] values) {
			DataRow row = data.Tables[0].NewRow();
			foreach (var value in values) row[value.Column] = value.Value;
			data.Tables[0].Rows.Add(row);
		}

		/// <summary>The definition as names, so two versions of one process compare equal.</summary>
		private string Definition(int processId) {
			// The single @ID parameter is shared by all five queries below.
			var p = new Hashtable { { "@ID", processId } };
			// Each row becomes its values joined by commas, and rows are joined by semicolons. A
			// data row, for example, becomes "AMOUNT,NUMERIC".
			string Rows(string sql) => string.Join(";", context.Db.ExecuteQuery(sql, p, "T").Tables[0].Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));
			// The five sections are the process, its data, its participants with their role, its
			// activities with their type and participant name, and its transitions as from and to
			// activity names. They are separated by " | ", and every section except the first is
			// ordered by name, so the text doesn't depend on ids or insertion order.
			return Rows("SELECT NAME, DESCRIPTION FROM WFPROCESS WHERE ID_PROCESS=@ID") + " | " +
				Rows("SELECT R.NAME, R.ID_DATATYPE FROM WFRELDATA R, WFPROCESS_RELDATA PR WHERE R.ID_RELDATA=PR.ID_RELDATA AND PR.ID_PROCESS=@ID ORDER BY R.NAME") + " | " +
				Rows("SELECT P.NAME, PP.ID_PARTICIPANT_ROLE FROM WFPARTICIPANT P, WFPROCESS_PARTICIPANT PP WHERE P.ID_PARTICIPANT=PP.ID_PARTICIPANT AND PP.ID_PROCESS=@ID ORDER BY P.NAME") + " | " +
				Rows("SELECT A.NAME, A.ID_ACTIVITY_TYPE, P.NAME FROM WFACTIVITY A LEFT JOIN WFPARTICIPANT P ON P.ID_PARTICIPANT=A.ID_PARTICIPANT WHERE A.ID_PROCESS=@ID ORDER BY A.NAME") + " | " +
				Rows("SELECT F.NAME, T.NAME, TR.ID_CONDITION_TYPE, TR.CONDITION FROM WFPROCESS_TRANSITION TR, WFACTIVITY F, WFACTIVITY T WHERE TR.ID_PROCESS=@ID AND F.ID_PROCESS=@ID AND T.ID_PROCESS=@ID AND F.ID_ACTIVITY=TR.ID_ACTIVITY_FROM AND T.ID_ACTIVITY=TR.ID_ACTIVITY_TO ORDER BY F.NAME");
		}

		/// <summary>
		/// The property bag read by the XPDL import. status is passed as null by the version test
		/// and as "ACTIVE" by the refusal test. Labels come from the definitions manager.
		/// </summary>
		private Hashtable ImportProperties(object definition, string status) => new Hashtable {
			{ "processDefinition", definition }, { "processStatus", status }, { "folderId", context.FolderId }, { "addNewParticipantsAsGlobal", false },
			{ "addGlobalParticipantAssociations", false }, { "AdministrationRestrictNamesToAnsi", false }, { "PortalDefaultProcessDataColumnSize", 100 },
			{ "ApplicationDefaultProcessDataFileStorageMethod", "DATABASE" }, { "Settings", context.Settings }, { "currentUserIdentity", context.Admin },
			{ "labelCollection", ProcessDefinitionsManager.GetImportXpdlLabels() } };

		[Test]
		public void ExportedXpdlImportsAsNewVersionWithTheSameDefinition() {
			string name = "DESIGN_XPDL_" + context.FolderId;
			int processId = CreateProcess(name);
			var xpdl = new ProcessXpdlManager(context.Db);

			// Export takes the process id and the user, and the tests read the XPDL back under the
			// "processDefinition" key.
			Hashtable exported = xpdl.ExportProcessCore(new Hashtable { { "processId", processId }, { "currentUserIdentity", context.Admin } }, context.Settings);
			// The definition still carries the same process name, so the assertions below expect a
			// new row that is version 2 of that name.
			Hashtable imported = xpdl.ImportProcessCore(ImportProperties(exported["processDefinition"], null));

			int newId = Convert.ToInt32(imported["ID_PROCESS"]);
			Assert.AreNotEqual(processId, newId);
			Assert.AreEqual(2, Convert.ToInt32(imported["VERSION"]));
			// The two renderings match because Definition uses names only, even though every id of
			// the copy differs.
			Assert.AreEqual(Definition(processId), Definition(newId));
			// Keeps the equality from passing when both renderings lack the activities.
			StringAssert.Contains("APPROVE", Definition(newId));
		}

		[Test]
		public void ActiveImportOfInvalidNewVersionIsRefusedEvenWhenTheOlderVersionIsValid() {
			int processId = CreateProcess("DESIGN_ACTIVE_" + context.FolderId);
			var xpdl = new ProcessXpdlManager(context.Db);
			// The export is taken before the stored process is changed below, so this definition
			// keeps the state the next comment calls invalid.
			object invalidDefinition = xpdl.ExportProcessCore(new Hashtable { { "processId", processId }, { "currentUserIdentity", context.Admin } }, context.Settings)["processDefinition"];
			// The stored version gets its requester, an end and an unconditional transition, so it alone is valid.
			new ProcessParticipantsManager(context.Db).AddParticipantToProcess(context.ManagersId, processId, context.Admin);
			// context.Insert adds transition 2, which leaves activity 2 and has no target
			// activity.
			context.Insert("WFPROCESS_TRANSITION", ("ID_PROCESS", processId), ("ID_TRANSITION", 2), ("ID_PROCESS_FROM", processId), ("ID_ACTIVITY_FROM", 2));
			// Clears the condition of every transition of the process, including the conditioned
			// transition 1 created by CreateProcess.
			context.Db.ExecuteNonQuery("UPDATE WFPROCESS_TRANSITION SET CONDITION=NULL, ID_CONDITION_TYPE=NULL WHERE ID_PROCESS=@ID", new Hashtable { { "@ID", processId } });

			// NUnit's Assert.Throws matches the exact type, so the import must throw Exception
			// itself and not a subclass.
			Assert.Throws<Exception>(() => xpdl.ImportProcessCore(ImportProperties(invalidDefinition, "ACTIVE")));
			// Only the original row has this name, so the refused import must leave no new version
			// behind.
			Assert.AreEqual(1, Convert.ToInt32(context.Db.ExecuteScalar("SELECT COUNT(*) FROM WFPROCESS WHERE NAME=@NAME", new Hashtable { { "@NAME", "DESIGN_ACTIVE_" + context.FolderId } })));
		}

		[Test]
		public void OlderXpdlUpgradedForConformanceIsWrittenInThePackageNamespace() {
			var document = new XmlDocument();
			// A package in the older namespace whose extended attributes carry their data in xPos,
			// yPos and type attributes instead of Value.
			document.LoadXml("<Package xmlns=\"http://www.wfmc.org/2002/XPDL1.0\"><PackageHeader><Vendor>DALVIVIO 4.0.0</Vendor></PackageHeader>" +
				"<WorkflowProcesses><WorkflowProcess><ExtendedAttributes><ExtendedAttribute Name=\"GRAPH_BEGIN_POINT\" xPos=\"10\" yPos=\"20\" /><ExtendedAttribute Name=\"GRAPHIC_MODE\" type=\"SWIMLANE\" /></ExtendedAttributes></WorkflowProcess></WorkflowProcesses></Package>");
			// Changes the document in place.
			new ProcessXpdlManager(context.Db).UpdateXpdlForConformance(document);

			// Serializes the document and discards the text. Any exception thrown while saving
			// fails the test.
			using (var writer = XmlWriter.Create(new System.IO.StringWriter())) document.Save(writer);
			var stored = new XmlDocument();
			// Reparsing the OuterXml text means the checks see the namespaces the saved text
			// carries, not the namespaces the in-memory nodes were created with.
			stored.LoadXml(document.OuterXml);
			var ns = new XmlNamespaceManager(stored.NameTable);
			// XPath has no default namespace, so elements in the package namespace can only be
			// matched through a prefix.
			ns.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");
			Assert.IsNotNull(stored.SelectSingleNode("/xp:Package/xp:PackageHeader/xp:Vendor", ns));
			// GRAPH_BEGIN_POINT is expected to become a GRAPH_BEGIN_POINT_X attribute whose Value
			// holds the old xPos, "10".
			Assert.AreEqual("10", stored.SelectSingleNode("//xp:ExtendedAttribute[@Name='GRAPH_BEGIN_POINT_X']/@Value", ns)?.Value);
			Assert.AreEqual("SWIMLANE", stored.SelectSingleNode("//xp:ExtendedAttribute[@Name='GRAPHIC_MODE']/@Value", ns)?.Value);
		}

		[Test]
		public void GlobalListImportedFromCsvExportsToXml() {
			var lists = new ListsManager(context.Db);
			// The first CSV row holds the headers, the second holds their types, and the rest are
			// items. "Bread, white" is quoted because it contains a comma, so the parser must
			// honour quotes.
			WfgList list = lists.ExtractListFromCsv("\"Code\",\"Label\",\"Label_fr\",\"Price\"\n\"TEXT\",\"TEXT\",\"TEXT\",\"NUMERIC\"\n\"A\",\"Apple\",\"Pomme\",\"1.5\"\n\"B\",\"Bread, white\",\"Pain\",\"2\"\n");
			list.Name = "DESIGN_LIST_" + context.FolderId;
			list.LastUpdateUserId = context.Admin.UserId;
			// The invariant culture lets the item value "1.5" be read with a dot as decimal
			// separator.
			int listId = lists.SaveList(list, CultureInfo.InvariantCulture).IdList;

			var xml = new XmlDocument();
			xml.LoadXml((string)lists.ExportGlobalListWrapper(new Hashtable { { "listId", listId }, { "currentUserIdentity", context.Admin } })["listDefinition"]);
			Assert.AreEqual(list.Name, xml.SelectSingleNode("/GlobalList/Name").InnerText);
			// The expected headers leave out Label_fr, yet its value "Pomme" must still appear
			// among the items below.
			CollectionAssert.AreEqual(new[] { "Code:TEXT", "Label:TEXT", "Price:NUMERIC" },
				xml.SelectNodes("//Headers/Header").Cast<XmlNode>().Select(h => h.InnerText + ":" + (h.Attributes["Type"] ?? h.Attributes["type"]).Value));
			string items = xml.SelectSingleNode("//Items").InnerXml;
			StringAssert.Contains("Bread, white", items);
			StringAssert.Contains("Pomme", items);
			StringAssert.Contains("1.5", items);
		}

		[Test]
		public void DuplicatedGlobalListKeepsItsItems() {
			var lists = new ListsManager(context.Db);
			WfgList list = lists.ExtractListFromCsv("\"Code\",\"Label\"\n\"TEXT\",\"TEXT\"\n\"A\",\"Apple\"\n\"B\",\"Bread\"\n");
			list.Name = "DESIGN_DUP_" + context.FolderId;
			list.LastUpdateUserId = context.Admin.UserId;
			int listId = lists.SaveList(list, CultureInfo.InvariantCulture).IdList;

			// The third argument is the id of the list to copy from.
			int copyId = lists.CreateGlobalList(new Hashtable { { "name", list.Name + "_COPY" } }, context.Admin, listId);

			// FIELD1_TEXT and FIELD2_TEXT hold the Code and Label columns. Each row is rendered as
			// "A,Apple", and rows are joined in DISP_ORDER.
			string Items(int id) => string.Join(";", context.Db.ExecuteQuery("SELECT FIELD1_TEXT, FIELD2_TEXT FROM WFLIST_ITEMS WHERE ID_LIST=@ID ORDER BY DISP_ORDER", new Hashtable { { "@ID", id } }, "T")
				.Tables[0].Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));
			Assert.AreNotEqual(listId, copyId);
			Assert.AreEqual("A,Apple;B,Bread", Items(copyId));
			Assert.AreEqual(Items(listId), Items(copyId));
		}

		[Test]
		public void ProcessUpdateWithoutStorageFlagKeepsDatabaseStorage() {
			var definitions = new ProcessDefinitionsManager(context.Db);
			// The file storage flag is set only at creation.
			int processId = definitions.CreateProcess(new Hashtable { { "name", "DESIGN_STORE_" + context.FolderId }, { "description", "Design test" }, { "isBuiltInForm", false }, { "isDatabaseStorageForFiles", true } },
				context.Admin, null, context.FolderId, context.Settings);

			// The update bag omits isDatabaseStorageForFiles, and the test expects the stored flag
			// to stay "Y".
			definitions.UpdateProcess(new Hashtable { { "description", "Changed" } }, context.Admin, processId, null, context.Settings);

			Assert.AreEqual("Y", context.Db.ExecuteScalar("SELECT RELDATA_STOREINDB FROM WFPROCESS WHERE ID_PROCESS=@ID", new Hashtable { { "@ID", processId } }));
		}

		[Test]
		public void FolderManagerAddsUserToProcessParticipant() {
			int processId = CreateProcess("DESIGN_ASSOC_" + context.FolderId);
			int reviewersId = new ProcessParticipantsManager(context.Db).CreateLocalProcessParticipant(
				new Hashtable { { "name", "REVIEWERS" }, { "description", "Reviewers" }, { "type", "ROLE" } }, context.Admin, processId, new[] { 1 }, null, null, null, context.Settings);
			// The association XML names users by username, so the member's username is read from
			// USERS first.
			string username = (string)context.Db.ExecuteScalar("SELECT USERNAME FROM USERS WHERE ID_USER=@USER", new Hashtable { { "@USER", context.MemberId } });
			// The member is also the identity that performs the association.
			var manager = new WorkflowUserIdentity(context.MemberId, context.Db);

			new ParticipantsManager(context.Db).AddAssociationsToParticipant("<Associations><Users><User><Username>" + username + "</Username></User></Users></Associations>",
				null, reviewersId, null, -1, processId, false, manager, true);

			// A fresh identity is built so membership is read after the association was added.
			Assert.IsTrue(new WorkflowUserIdentity(context.MemberId, context.Db).IsMemberOfParticipant(reviewersId));
		}

		[Test]
		public void ApplicationParametersAreReadBack() {
			var applications = new ApplicationsManager(context.Db);
			int applicationId = applications.CreateApplication(new Hashtable { { "name", "DESIGN_APP_" + context.FolderId }, { "description", "Design test" }, { "type", "WEBAPP" }, { "url", "http://localhost/app" }, { "contentType", "application/json" }, { "contextFormat", "JSON" } },
				false, null, null, context.Settings.ApplicationDataPath);
			// Names are given in lowercase, and the read-back below expects them uppercase. The
			// second parameter sets no isRequired flag and is expected to read back as "N".
			applications.AddParameter(applicationId, new Hashtable { { "name", "amount" }, { "description", "Amount" }, { "dataType", "NUMERIC" }, { "direction", "IN" }, { "isRequired", true } }, false);
			applications.AddParameter(applicationId, new Hashtable { { "name", "result" }, { "description", "Result" }, { "dataType", "TEXT" }, { "direction", "OUT" } }, false);

			// Ordering by NUM_PARAM ascending returns the parameters in the order they were added.
			var rows = applications.GetParameters(applicationId, new[] { "NAME", "ID_DATATYPE", "DIRECTION", "REQUIRED" }, new KeyedList { { "NUM_PARAM", "ASC" } }, null).Tables[0].Rows.Cast<DataRow>();
			CollectionAssert.AreEqual(new[] { "AMOUNT,NUMERIC,IN,Y", "RESULT,TEXT,OUT,N" }, rows.Select(r => string.Join(",", r["NAME"], r["ID_DATATYPE"], r["DIRECTION"], r["REQUIRED"])));
			Assert.AreEqual("http://localhost/app", applications.GetApplication(applicationId, null, "EN", false).Tables[0].Rows[0]["URL"]);
		}

		[Test]
		public void NewDefaultApplicationTakesOverTheDefault() {
			var applications = new ApplicationsManager(context.Db);
			// Both applications ask to be the default.
			int Create(string name) => applications.CreateApplication(new Hashtable { { "name", name + context.FolderId }, { "description", "Design test" }, { "type", "WEBAPP" }, { "url", "http://localhost/app" },
				{ "contentType", "application/json" }, { "contextFormat", "JSON" }, { "isDefault", true } }, false, null, null, context.Settings.ApplicationDataPath);
			int firstId = Create("DESIGN_DEFAULT_A_"), secondId = Create("DESIGN_DEFAULT_B_");

			// Convert.ToString turns a DBNull into "", so the check on the first application also
			// holds when its flag is null.
			string Flag(int id) => Convert.ToString(context.Db.ExecuteScalar("SELECT DEFAULTAPP FROM WFAPPLICATION WHERE ID_APPLICATION=@ID", new Hashtable { { "@ID", id } }));
			Assert.AreEqual("Y", Flag(secondId));
			// Only the application created last keeps the flag, and the first one's flag is
			// cleared.
			Assert.AreNotEqual("Y", Flag(firstId));
		}

		[Test]
		public void WebhookApplicationReimportedWithItsTokenReplacesItself() {
			var applications = new ApplicationsManager(context.Db);
			int applicationId = applications.CreateApplication(new Hashtable { { "name", "DESIGN_HOOK_" + context.FolderId }, { "description", "Design test" }, { "type", "INWEBHOOK" }, { "token", "DESIGN_TOKEN_" + context.FolderId } },
				false, null, null, context.Settings.ApplicationDataPath);
			// The description holds an ampersand and double quotes, so it must pass export and
			// import unchanged.
			applications.AddParameter(applicationId, new Hashtable { { "name", "amount" }, { "description", "Amount & \"tax\"" }, { "dataType", "NUMERIC" }, { "direction", "IN" } }, false);
			object definition = applications.ExportApplication(new Hashtable { { "applicationId", applicationId } }, "http://localhost", null, null)["applicationDefinition"];

			// With replaceIfExists the test expects the same application id back, not a new
			// application.
			Hashtable imported = applications.ImportApplication(new Hashtable { { "applicationDefinition", definition }, { "replaceIfExists", true } }, null, null);
			Assert.AreEqual(applicationId, imported["applicationId"]);
			Assert.AreEqual("Amount & \"tax\"", applications.GetParameters(applicationId, new[] { "DESCRIPTION" }, new KeyedList(), null).Tables[0].Rows[0]["DESCRIPTION"]);
		}

		[Test]
		public void BuiltApplicationNameSkipsNamesWithoutANumber() {
			var applications = new ApplicationsManager(context.Db);
			string prefix = "DESIGN_NAME_" + context.FolderId + "_";
			// The suffixes are nothing, "2" and "COPY". Only "2" is a number, so the highest
			// number in use is 2.
			foreach (string name in new[] { prefix, prefix + "2", prefix + "COPY" })
				applications.CreateApplication(new Hashtable { { "name", name }, { "description", "Design test" }, { "type", "WEBAPP" }, { "url", "http://localhost/app" }, { "contentType", "application/json" }, { "contextFormat", "JSON" } },
					false, null, null, context.Settings.ApplicationDataPath);

			// The next free number after 2 gives prefix + "3".
			Assert.AreEqual(prefix + "3", applications.BuildApplicationName(prefix));
		}

		[Test]
		public void ParticipantMappedToUserAndGroupHasBothAsMembers() {
			// Each mapping is rendered as MAPTO, user and group. The DBNull values become empty
			// text, so a group row reads "GROUPS,,id".
			var associations = context.Db.ExecuteQuery("SELECT MAPTO, ID_USER, ID_GROUP FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT=@ID ORDER BY MAPTO", new Hashtable { { "@ID", context.ManagersId } }, "T")
				.Tables[0].Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray));
			// One row maps the participant to the context's group, and the other maps it to user
			// id 1.
			CollectionAssert.AreEqual(new[] { $"GROUPS,,{context.GroupId}", "USERS,1," }, associations);
			Assert.IsTrue(new WorkflowUserIdentity(context.MemberId, context.Db).IsMemberOfParticipant(context.ManagersId));
		}
	}
}
