/*
 * Runs the engine service executable once in console mode on a prepared site and database, then
 * checks what that single run changed. The one-time setup adds settings and a timeout exit for
 * REVIEW. It also puts two requests into states the run should act on, writes two temporary files
 * and counts the mails already sent. After that, each test only reads results.
 * EngineServiceTestRequests.Submit starts a request with an amount for these tests and for the
 * remote approval tests.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using NUnit.Framework;
using DalviVio.My.Data;
using Selnotec.My.Data;
using Selnotec.Tests.Engine;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Tests.EngineService {
	/// <summary>
	/// The engine service run once in console mode (/c /p:web.config) over a request whose REVIEW is past its
	/// limit with a timeout exception path, a request whose COMPUTE is a scheduled system action now due, and
	/// an old and a new temporary API file.
	/// </summary>
	[TestFixture]
	public class EngineServiceConsoleTests {
		private EngineTestProcess process;
		private WorkflowsManager manager;
		private int overdueRequestId, overdueReviewId, scheduledRequestId, mailsBefore, exitCode;
		private string output, oldTempFile, newTempFile;

		[OneTimeSetUp]
		public void RunConsoleMode() {
			process = new EngineTestProcess();
			process.Load();
			manager = new WorkflowsManager(process.Settings);
			var user = new WorkflowUserIdentity(process.UserId, process.Db);
			string tempPath = Path.Combine(process.SitePath, "App_Data", "Files", "API", "Temp");
			// The service reads these settings from the site's web.config, so they must be added
			// before it starts. AddSettings appends entries and does not replace existing keys.
			AddSettings(process.SitePath, ("EngineServiceImpersonificationUsername", "admin"), ("EngineServiceTempApiFilesLifespan", "2"));

			// REVIEW gets a timeout exception path to a route that ends the request.
			var ids = new Hashtable { { "@ID_PROCESS", process.ProcessId }, { "@REVIEW", EngineTestProcess.Review }, { "@COMPUTE", EngineTestProcess.Compute } };
			// Activity 4 is a system route. The next statement links REVIEW to it by a transition
			// taken on a TIMEOUT exception.
			process.Db.ExecuteNonQuery("INSERT INTO WFACTIVITY (ID_PROCESS, ID_ACTIVITY, NAME, ID_ACTIVITY_TYPE, ID_ASSIGN_TYPE, DISP_ORDER) VALUES (@ID_PROCESS, 4, 'TIMEDOUT', 'ROUTE', 'PUSH_AUTO_SYSTEM', 4)", ids);
			process.Db.ExecuteNonQuery("INSERT INTO WFPROCESS_TRANSITION (ID_PROCESS, ID_TRANSITION, ID_PROCESS_FROM, ID_ACTIVITY_FROM, ID_PROCESS_TO, ID_ACTIVITY_TO, ID_CONDITION_TYPE, ID_EXCEPTION_TYPE)" +
				" VALUES (@ID_PROCESS, 4, @ID_PROCESS, @REVIEW, @ID_PROCESS, 4, 'EXCEPTION', 'TIMEOUT')", ids);
			// 50 is not over 100, so this request goes straight from SUBMIT to REVIEW.
			overdueRequestId = EngineServiceTestRequests.Submit(manager, process, user, 50);
			overdueReviewId = DataAccess.GetInt32FieldValue(manager.GetAction(overdueRequestId, "REVIEW"), "ID_ACTIVITY_INST");
			// A limit one hour in the past makes REVIEW overdue when the service runs.
			SetDateLimit(overdueRequestId, overdueReviewId, DateTime.UtcNow.AddHours(-1));

			// COMPUTE waits a day before it runs; its limit is then moved into the past.
			process.Db.ExecuteNonQuery("UPDATE WFACTIVITY SET `LIMIT`=1, ID_DURATION_UNIT='day' WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@COMPUTE", ids);
			scheduledRequestId = EngineServiceTestRequests.Submit(manager, process, user, 5000);
			DataRow compute = manager.GetAction(scheduledRequestId, "COMPUTE");
			Assert.That(DataAccess.GetStringFieldValue(compute, "ID_STATE"), Is.EqualTo("open"));
			// A limit one minute in the past makes the waiting COMPUTE due at the run.
			SetDateLimit(scheduledRequestId, DataAccess.GetInt32FieldValue(compute, "ID_ACTIVITY_INST"), DateTime.UtcNow.AddMinutes(-1));

			Directory.CreateDirectory(tempPath);
			oldTempFile = Path.Combine(tempPath, "old.json");
			newTempFile = Path.Combine(tempPath, "new.json");
			File.WriteAllText(oldTempFile, "{}");
			File.WriteAllText(newTempFile, "{}");
			// The old file is backdated three days, and the new one keeps its current write time.
			// With a lifespan of 2, only the old file is expected to be deleted.
			File.SetLastWriteTimeUtc(oldTempFile, DateTime.UtcNow.AddDays(-3));
			// Mails are counted after both submissions, so the mails those submissions sent are
			// not credited to the service run.
			mailsBefore = Directory.GetFiles(process.PickupPath).Length;

			string root = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "..", ".."));
			// The service runs under mono with /c for console mode and /p: pointing at the site's
			// web.config, both paths quoted.
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "web", "bin", "Selnotec.Workflow.Win.Services.EngineService.exe") + "\" /c \"/p:" + Path.Combine(process.SitePath, "web.config") + "\"") {
				WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true
			};
			using (Process run = Process.Start(start)) {
				// Standard output is read to its end before WaitForExit, so a full redirected pipe
				// cannot stall the child while the parent waits.
				output = run.StandardOutput.ReadToEnd();
				run.WaitForExit();
				exitCode = run.ExitCode;
			}
		}

		[OneTimeTearDown]
		public void RemoveSite() {
			Directory.Delete(process.SitePath, true);
		}

		/// <summary>
		/// This method is shared with RemoteApprovalTests and adds one add element under
		/// appSettings for each pair.
		/// </summary>
		internal static void AddSettings(string sitePath, params (string Key, string Value)[] settings) {
			string path = Path.Combine(sitePath, "web.config");
			XDocument config = XDocument.Load(path);
			foreach (var setting in settings)
				config.Root.Element("appSettings").Add(new XElement("add", new XAttribute("key", setting.Key), new XAttribute("value", setting.Value)));
			config.Save(path);
		}

		private void SetDateLimit(int requestId, int actionId, DateTime limit) {
			process.Db.ExecuteNonQuery("UPDATE WFACTIVITY_INST SET DATE_LIMIT=@DATE_LIMIT WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_ACTIVITY_INST=@ID_ACTIVITY_INST",
				new Hashtable { { "@DATE_LIMIT", limit }, { "@ID_PROCESS_INST", requestId }, { "@ID_ACTIVITY_INST", actionId } });
		}

		[Test]
		public void RunEndsWithoutError() {
			Assert.That(output, Does.Contain("Workflow operations completed with success.").And.Contain("Temporary files operations completed with success."));
			Assert.That(exitCode, Is.EqualTo(0));
		}

		[Test]
		public void OverdueActionIsNotifiedThenCancelledByItsTimeoutPath() {
			DataRow review = manager.GetAction(overdueRequestId, overdueReviewId);
			// A notification date and at least one new mail file show the overdue notice was sent.
			// The closed state and the TIMEOUT exception type show the timeout transition was
			// taken.
			Assert.That(review["DATE_NOTIFY_DELAY"], Is.Not.EqualTo(DBNull.Value));
			Assert.That(Directory.GetFiles(process.PickupPath).Length, Is.GreaterThan(mailsBefore));
			Assert.That(DataAccess.GetStringFieldValue(review, "ID_STATE"), Is.EqualTo("closed"));
			Assert.That(DataAccess.GetStringFieldValue(review, "ID_EXCEPTION_TYPE"), Is.EqualTo("TIMEOUT"));
		}

		[Test]
		public void DueScheduledSystemActionRuns() {
			// 5000 is over 1000, so Classify returns LARGE, which is stored in SIZE.
			Assert.That(DataAccess.GetStringFieldValue(manager.GetAction(scheduledRequestId, "COMPUTE"), "ID_STATE"), Is.EqualTo("closed"));
			Assert.That(manager.GetRequestContext(scheduledRequestId).Tables["parameter"].Select("name='SIZE'")[0]["textValue"], Is.EqualTo("LARGE"));
		}

		[Test]
		public void TemporaryFilesOlderThanTheLifespanAreDeleted() {
			Assert.That(File.Exists(oldTempFile), Is.False);
			Assert.That(File.Exists(newTempFile), Is.True);
		}
	}

	internal static class EngineServiceTestRequests {
		/// <summary>Creates a request of the test process and completes its SUBMIT action with the given amount.</summary>
		public static int Submit(WorkflowsManager manager, EngineTestProcess process, WorkflowUserIdentity user, double amount) {
			int requestId = manager.CreateRequest(process.ProcessId, user, user);
			int actionId = DataAccess.GetInt32FieldValue(manager.GetAction(requestId, "SUBMIT"), "ID_ACTIVITY_INST");
			manager.StartAction(requestId, actionId, user);
			DataSet context = ContextHelper.GetEmptyContext();
			DataRow parameter = context.Tables["parameter"].NewRow();
			parameter["name"] = "AMOUNT";
			parameter["dataType"] = "NUMERIC";
			parameter["direction"] = "IN";
			parameter["numericValue"] = amount;
			context.Tables["parameter"].Rows.Add(parameter);
			manager.UpdateRequestDataset(requestId, context, user);
			manager.CompleteAction(requestId, actionId, user);
			return requestId;
		}
	}
}
