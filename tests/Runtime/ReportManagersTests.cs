/*
 * Checks the counters of several report managers against the two open requests of RuntimeTestData,
 * filtered on the test process through a criterion that SetUp builds.
 */
using System;
using System.Collections;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Tests.Runtime {
	[TestFixture]
	public class ReportManagersTests {
		private RuntimeTestData data;
		private FilterCriteriaCollection process;

		[SetUp]
		public void AddRequests() {
			data = new RuntimeTestData();
			process = new FilterCriteriaCollection { new FilterCriteria("ID_PROCESS", RuntimeTestData.ProcessId, "WFPROCESS_INST.ID_PROCESS") };
		}

		[TearDown]
		public void RemoveRequests() { data.Dispose(); }

		[Test]
		public void EachReportCountsTheRunningRequestsOfTheProcess() {
			DateTime now = DateTime.UtcNow;
			// The two requests were opened three and two hours ago, inside the last day, so every
			// manager counts 2.
			Assert.That(new GeneralReportManager(data.Da).CountNbOfRunningRequest(process, now.AddDays(-1), now, false, null), Is.EqualTo(2));
			Assert.That(new ByProcessReportManager(data.Da).CountNbOfRunningRequest(process, string.Empty, new Hashtable(), now.AddDays(-1), now, false, null), Is.EqualTo(2));
			Assert.That(new ScoreboardManager(data.Da).CountNbOfRunningRequest(process, string.Empty, new Hashtable(), false, null), Is.EqualTo(2));
			Assert.That(new DataReportManager(data.Da).GetRequestsCount(RuntimeTestData.ProcessName, null, string.Empty, new Hashtable(), false, null), Is.EqualTo(2));
		}

		[Test]
		public void RequestsPerDayOverLessThanADayCountsItAsOneDay() {
			DateTime now = DateTime.UtcNow;
			// The 12-hour window counts as one day, so 2 requests / 1 day = 2.
			Assert.That(new ByProcessReportManager(data.Da).CountNbOfRequestsPerDay(process, string.Empty, new Hashtable(), now.AddHours(-12), now, false, null), Is.EqualTo(2));
		}

		[Test]
		public void AverageDurationCountsARequestThatTookMoreThan68Days() {
			DateTime closed = DateTime.UtcNow.Date;
			// The first request is closed after 100 days; the second stays open and does not enter
			// the average.
			data.Exec("UPDATE WFPROCESS_INST SET ID_STATE='closed', DATE_OPEN=@OPEN, DATE_CLOSE=@CLOSE WHERE ID_PROCESS_INST=@R", "@R", RuntimeTestData.FirstRequest, "@OPEN", closed.AddDays(-100), "@CLOSE", closed);
			// The result is in seconds: 100 × 86400 = 8,640,000, within one second.
			Assert.That(new GeneralReportManager(data.Da).GetAverageOfRealizationDuration(process, DateTime.MinValue, DateTime.MinValue, false, null), Is.EqualTo(100 * 86400).Within(1));
		}
	}
}
