/*
 * Engine tests that run requests through a test process loaded once by EngineTestProcess, using
 * one WorkflowsManager and one user who both creates and handles requests. Most tests go through
 * Submit and then inspect the actions that follow: an amount of 50 leads to REVIEW without
 * COMPUTE, and 5000 passes through COMPUTE, whose application output lands in SIZE. Tests that
 * change shared process rows restore them in a finally block, because later tests reuse the same
 * process. Mails are read as .eml files from the pickup folder, and the site folder is deleted
 * after all tests.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NUnit.Framework;
using DalviVio.My.Data;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Tests.Engine {
	[TestFixture]
	public class WorkflowsManagerTests {
		/// <summary>
		/// Loaded once and shared by every test, so a change to its rows is seen by later tests
		/// unless restored.
		/// </summary>
		private EngineTestProcess process;
		private WorkflowUserIdentity user;
		private WorkflowsManager manager;

		[OneTimeSetUp]
		public void LoadProcess() {
			process = new EngineTestProcess();
			process.Load();
			user = new WorkflowUserIdentity(process.UserId, process.Db);
			manager = new WorkflowsManager(process.Settings);
		}

		[OneTimeTearDown]
		public void RemoveSite() {
			// Recursive delete of the whole site folder, pickup mails included.
			Directory.Delete(process.SitePath, true);
		}

		private DataRow Action(int requestId, string name) {
			return manager.GetAction(requestId, name);
		}

		private int CountActions(int requestId, string name) {
			// Counts every instance of the named action in the request. GetInt32FieldValue falls
			// back to 0.
			return DataAccess.GetInt32FieldValue(process.Db.ExecuteScalar("SELECT COUNT(*) FROM WFACTIVITY_INST AI, WFACTIVITY A WHERE AI.ID_PROCESS_INST=@ID_PROCESS_INST" +
				" AND A.ID_PROCESS=AI.ID_PROCESS AND A.ID_ACTIVITY=AI.ID_ACTIVITY AND A.NAME=@NAME", new Hashtable { { "@ID_PROCESS_INST", requestId }, { "@NAME", name } }), 0);
		}

		/// <summary>Creates a request and completes its SUBMIT action with the given amount.</summary>
		private int Submit(double amount) {
			// The same identity is passed for both user arguments.
			int requestId = manager.CreateRequest(process.ProcessId, user, user);
			int actionId = DataAccess.GetInt32FieldValue(Action(requestId, "SUBMIT"), "ID_ACTIVITY_INST");
			// The action is started before its data is set and it is completed, matching the order
			// the manager is called in here.
			manager.StartAction(requestId, actionId, user);
			// The context carries one IN NUMERIC parameter named AMOUNT, which is what the process
			// condition reads.
			DataSet context = ContextHelper.GetEmptyContext();
			DataRow parameter = context.Tables["parameter"].NewRow();
			parameter["name"] = "AMOUNT";
			parameter["dataType"] = "NUMERIC";
			parameter["direction"] = "IN";
			parameter["numericValue"] = amount;
			context.Tables["parameter"].Rows.Add(parameter);
			// The data is written before CompleteAction, so the transitions taken on completion
			// see the new AMOUNT.
			manager.UpdateRequestDataset(requestId, context, user);
			manager.CompleteAction(requestId, actionId, user);
			return requestId;
		}

		[Test]
		public void CreatedRequestIsOpenWithItsFirstActionForTheRequester() {
			int requestId = manager.CreateRequest(process.ProcessId, user, user);

			Assert.That(manager.GetRequestState(requestId), Is.EqualTo("open"));
			DataRow submit = Action(requestId, "SUBMIT");
			Assert.That(DataAccess.GetStringFieldValue(submit, "ID_STATE"), Is.EqualTo("open"));
			Assert.That(DataAccess.GetInt32FieldValue(submit, "ID_USER_ASSIGNEE"), Is.EqualTo(process.UserId));
		}

		[Test]
		public void DateDataWithoutFormatShowsTheDate() {
			DateTime date = new DateTime(2024, 5, 6, 7, 8, 0);

			// With a null format, the expected text is the en-US general short date and time
			// pattern "g".
			Assert.That(Helper.DisplayProcessDataDateTime(date, null, "en-US", 0), Is.EqualTo(date.ToString("g", CultureInfo.CreateSpecificCulture("en-US"))));
		}

		[Test]
		public void BaseUrlKeepsItsPort() {
			// The path is dropped and only scheme, host and port remain.
			Assert.That(Helper.GetBaseURLFromString("http://host:8080/wfgen/show.aspx"), Is.EqualTo("http://host:8080"));
		}

		[Test]
		public void DateLiteralOfAnotherProviderHasPlainSlashes() {
			// The literal is wrapped in # and its parts aren't zero-padded: day 5, month 3, hour
			// 9, minute 7 and second 2 give "2024/3/5 9:7:2".
			Assert.That(Helper.SQLDateFormat("Microsoft.Jet.OLEDB.4.0", new DateTime(2024, 3, 5, 9, 7, 2)), Is.EqualTo("#2024/3/5 9:7:2#"));
		}

		[Test]
		public void CompletedActionWithFalseConditionTakesTheOtherwiseTransition() {
			int requestId = Submit(50);

			Assert.That(DataAccess.GetStringFieldValue(Action(requestId, "SUBMIT"), "ID_STATE"), Is.EqualTo("closed"));
			Assert.That(CountActions(requestId, "COMPUTE"), Is.Zero);
			Assert.That(DataAccess.GetStringFieldValue(Action(requestId, "REVIEW"), "ID_STATE"), Is.EqualTo("open"));
		}

		[Test]
		public void JavaScriptConditionLeadsToTheAssemblyApplicationWhoseOutputIsStored() {
			// 5000 is above 1000, so EngineTestApplication.Classify returns "LARGE", which is
			// expected in the SIZE data.
			int requestId = Submit(5000);

			Assert.That(DataAccess.GetStringFieldValue(Action(requestId, "COMPUTE"), "ID_STATE"), Is.EqualTo("closed"));
			Assert.That(manager.GetRequestContext(requestId).Tables["parameter"].Select("name='SIZE'")[0]["textValue"], Is.EqualTo("LARGE"));
			Assert.That(DataAccess.GetStringFieldValue(Action(requestId, "REVIEW"), "ID_STATE"), Is.EqualTo("open"));
		}

		[Test]
		public void ApplicationGetsOnlyTheParametersItsMethodDeclares() {
			// Adds an IN parameter "note" to COMPUTE that Classify doesn't declare. The action
			// must still complete and produce SIZE.
			process.Param(EngineTestProcess.Compute, "note", "IN", process.AmountId);
			try {
				int requestId = Submit(5000);

				Assert.That(DataAccess.GetStringFieldValue(Action(requestId, "COMPUTE"), "ID_SUBSTATE"), Is.EqualTo("completed"));
				Assert.That(manager.GetRequestContext(requestId).Tables["parameter"].Select("name='SIZE'")[0]["textValue"], Is.EqualTo("LARGE"));
			} finally {
				// Removed by name so later tests see COMPUTE with its original parameters.
				process.Db.ExecuteNonQuery("DELETE FROM WFACTIVITY_PARAM WHERE ID_PROCESS=@ID_PROCESS AND PARAM='note'", new Hashtable { { "@ID_PROCESS", process.ProcessId } });
			}
		}

		[Test]
		public void AssemblyApplicationReturningNoFileForAFileOutputCompletes() {
			const string Point = "UPDATE WFACTIVITY_PARAM SET ID_RELDATA=@ID_RELDATA WHERE ID_PROCESS=@ID_PROCESS AND PARAM='size'";
			// Points the "size" output at a FILE data. An amount of 150 is at most 200, so
			// Classify returns null for it.
			process.Db.ExecuteNonQuery(Point, new Hashtable { { "@ID_PROCESS", process.ProcessId }, { "@ID_RELDATA", process.Data("REPORT", "FILE") } });
			try {
				Assert.That(DataAccess.GetStringFieldValue(Action(Submit(150), "COMPUTE"), "ID_SUBSTATE"), Is.EqualTo("completed"));
			} finally {
				process.Db.ExecuteNonQuery(Point, new Hashtable { { "@ID_PROCESS", process.ProcessId }, { "@ID_RELDATA", process.SizeId } });
			}
		}

		[Test]
		public void ActionOfAParticipantWithoutMembersIsLeftUnassigned() {
			// With "" the filter reads "=(SELECT …)" and negates the mappings of REVIEW's
			// participant, which leaves it without members. With "-" it reads "=-(SELECT …)",
			// matches those negated rows and flips them back.
			const string Move = "UPDATE WFPARTICIPANT_MAPTO SET ID_PARTICIPANT=-ID_PARTICIPANT WHERE ID_PARTICIPANT={0}" +
				"(SELECT ID_PARTICIPANT FROM WFACTIVITY WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY)";
			var parameters = new Hashtable { { "@ID_PROCESS", process.ProcessId }, { "@ID_ACTIVITY", EngineTestProcess.Review } };
			process.Db.ExecuteNonQuery(string.Format(Move, ""), parameters);
			try {
				int requestId = Submit(50);

				DataRow review = Action(requestId, "REVIEW");
				Assert.That(DataAccess.GetStringFieldValue(review, "ID_STATE"), Is.EqualTo("open"));
				// No member means no assignee, and the action is still open.
				Assert.That(review["ID_USER_ASSIGNEE"], Is.EqualTo(DBNull.Value));
			} finally {
				process.Db.ExecuteNonQuery(string.Format(Move, "-"), parameters);
			}
		}

		[Test]
		public void CancelledRequestIsClosedAndAborted() {
			int requestId = manager.CreateRequest(process.ProcessId, user, user);

			manager.CancelRequest(requestId, user, true);

			DataRow request = manager.GetRequest(requestId);
			Assert.That(DataAccess.GetStringFieldValue(request, "ID_STATE"), Is.EqualTo("closed"));
			Assert.That(DataAccess.GetStringFieldValue(request, "ID_SUBSTATE"), Is.EqualTo("aborted"));
			Assert.That(DataAccess.GetStringFieldValue(Action(requestId, "SUBMIT"), "ID_STATE"), Is.EqualTo("closed"));
		}

		[Test]
		public void AssignedActionIsNotifiedByMailFromItsTemplate() {
			int requestId = Submit(50);
			int reviewId = DataAccess.GetInt32FieldValue(Action(requestId, "REVIEW"), "ID_ACTIVITY_INST");

			// The & around each id keeps an id such as 12 from matching 123.
			string mail = Directory.GetFiles(process.PickupPath, "*.eml").Select(ReadMail)
				.SingleOrDefault(text => text.Contains("&ID_ACTIVITY_INST=" + reviewId + "&") && text.Contains("ID_PROCESS_INST=" + requestId + "&"));
			Assert.That(mail, Does.Contain($"<engine{process.ReviewerId}@example.test>"));
			Assert.That(mail, Does.Contain("Action: review").And.Contain("open this link:\nhttp://localhost/wfgen/show.aspx?QUERY=CONTEXT"));
		}

		/// <summary>A mail of the pickup folder: its headers and its decoded body.</summary>
		private static string ReadMail(string path) {
			// Headers end at the first blank line. If the file has none, bodyStart is -1 and
			// Substring(0, -1) throws.
			string text = File.ReadAllText(path);
			int bodyStart = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
			string body = text.Substring(bodyStart + 4);
			// The body is decoded from base64 as UTF-8 when the text anywhere declares that
			// encoding. Otherwise it is kept as written.
			return text.Substring(0, bodyStart) + "\n" + (text.Contains("Content-Transfer-Encoding: base64") ? Encoding.UTF8.GetString(Convert.FromBase64String(body)) : body);
		}

		[Test]
		public void OverdueActionIsFoundAndNotifiedOnce() {
			int requestId = Submit(50);
			int reviewId = DataAccess.GetInt32FieldValue(Action(requestId, "REVIEW"), "ID_ACTIVITY_INST");
			// A limit one hour in the past makes REVIEW overdue.
			process.Db.ExecuteNonQuery("UPDATE WFACTIVITY_INST SET DATE_LIMIT=@DATE_LIMIT WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST",
				new Hashtable { { "@DATE_LIMIT", DateTime.UtcNow.AddHours(-1) }, { "@ID_PROCESS_INST", requestId }, { "@ID_ACTIVITY_INST", reviewId } });
			var notifications = new NotificationsManager(process.Settings, user);
			int mailsBefore = Directory.GetFiles(process.PickupPath).Length;

			// The second call must find nothing new to send, which the single added mail file
			// below confirms.
			Assert.That(notifications.SendOverdueActionsNotifications(), Is.Empty);
			Assert.That(notifications.SendOverdueActionsNotifications(), Is.Empty);

			Assert.That(Action(requestId, "REVIEW")["DATE_NOTIFY_DELAY"], Is.Not.EqualTo(DBNull.Value));
			Assert.That(Directory.GetFiles(process.PickupPath).Length, Is.EqualTo(mailsBefore + 1));
		}
	}
}
