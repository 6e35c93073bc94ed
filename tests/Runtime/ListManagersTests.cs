/*
 * Runs the runtime list managers (actions, team, requests, portal counters, RSS counters,
 * supervision, follow-up) against the two requests that RuntimeTestData writes. SetUp builds fresh
 * data and TearDown disposes it, so every test starts from two open requests. Each request has an
 * APPROVE action assigned to the assignee and an unassigned REVIEW action for the team, and the
 * older first request is the only one with a past due date.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Tests.Runtime {
	[TestFixture]
	public class ListManagersTests {
		private RuntimeTestData data;

		[SetUp]
		public void AddRequests() { data = new RuntimeTestData(); }

		[TearDown]
		public void RemoveRequests() { data.Dispose(); }

		/// <summary>
		/// Reads the named column of every row of the first table as an int, so request ids can be
		/// compared.
		/// </summary>
		private static int[] Column(DataSet set, string column) {
			return set.Tables[0].Rows.Cast<DataRow>().Select(row => DataAccess.GetInt32FieldValue(row, column)).ToArray();
		}

		[Test]
		public void AssigneeSeesHisOpenActionsPagedAndFiltered() {
			var manager = new ActionsListManager(data.Da);
			var filters = new FilterCriteriaCollection { new FilterCriteria("ID_USER_ASSIGNEE", data.Assignee, "AI.ID_USER_ASSIGNEE") };
			// Both APPROVE actions are assigned to the assignee, which gives 2.
			Assert.That(manager.CountListOfAction(filters, "open", null, null), Is.EqualTo(2));
			// Sorted by request id descending, the order is second, first; the arguments 2 and 1
			// take the second page of one row, which is the first request.
			DataSet page = manager.GetListOfActions(filters, "open", "PI.ID_PROCESS_INST", "DESC", 2, 1);
			Assert.That(Column(page, "ID_PROCESS_INST"), Is.EqualTo(new[] { RuntimeTestData.FirstRequest }));
			Assert.That(page.Tables["WFPROCESS_INST"].Rows[0]["PROCESS_NAME"], Is.EqualTo(RuntimeTestData.ProcessName));

			// Only the first request's APPROVE has a due date, one hour ago, so the overdue filter
			// keeps that one alone.
			filters.Add(new FilterCriteria("IS_DUEDATE_EXCEEDED", true));
			Assert.That(Column(manager.GetListOfActions(filters, "open", null, null, 0, 0), "ID_PROCESS_INST"), Is.EqualTo(new[] { RuntimeTestData.FirstRequest }));
			Assert.That(manager.CountListOfAction(filters, "closed", null, null), Is.EqualTo(0));
		}

		[Test]
		public void TeamMemberSeesFreeSelfServiceActionsOnly() {
			var manager = new TeamListManager(data.Da);
			var criteria = new Hashtable { { "ID_USER", data.TeamMember }, { "ID_DIRECTORY", 1 }, { "ID_STATE", "open" } };
			// The two REVIEW actions have no assignee and belong to the team member's participant,
			// which gives 2.
			Assert.That(manager.CountListOfTeam(false, RuntimeTestData.ProcessName, null, null, criteria, false), Is.EqualTo(2));
			DataSet page = manager.GetListOfTeam(1, 1, false, RuntimeTestData.ProcessName, "AI_ID_PROCESS_INST", "ASC", criteria, false);
			Assert.That(Column(page, "AI_ID_PROCESS_INST"), Is.EqualTo(new[] { RuntimeTestData.FirstRequest }));
			Assert.That(page.Tables[0].Rows[0]["AI_NAME"], Is.EqualTo("REVIEW"));

			// Giving the team member the first REVIEW counts as taking it.
			data.Exec("UPDATE WFACTIVITY_INST SET ID_USER_ASSIGNEE=@U WHERE ID_PROCESS_INST=@R AND ID_ACTIVITY_INST=2", "@U", data.TeamMember, "@R", RuntimeTestData.FirstRequest);
			Assert.That(manager.CountListOfTeam(false, null, null, null, criteria, false), Is.EqualTo(1), "a taken action leaves the team list");
			Assert.That(manager.CountListOfTeam(false, null, null, null, criteria, true), Is.EqualTo(2), "unless taken actions are shown");
			// The outsider maps to no participant, so nothing shows even when taken actions are
			// included.
			criteria["ID_USER"] = data.Outsider;
			Assert.That(manager.CountListOfTeam(false, null, null, null, criteria, true), Is.EqualTo(0));
		}

		[Test]
		public void RequesterSeesHisRequestsThroughHisAccess() {
			var manager = new RequestsListManager(data.Da);
			var filters = new FilterCriteriaCollection { new FilterCriteria("ID_USER_REQUESTER", data.Requester) };
			Assert.That(manager.CountListOfRequest(filters, "open", null, null), Is.EqualTo(2));
			// Ordered by opening date ascending, the first request (opened three hours ago) comes
			// before the second (opened two hours ago).
			Assert.That(Column(manager.GetListOfRequest(filters, "open", "PI.DATE_OPEN", "ASC", 1, 1), "ID_PROCESS_INST"), Is.EqualTo(new[] { RuntimeTestData.FirstRequest }));
			// The identity overloads filter through the user's own access instead of through an
			// explicit requester filter.
			Assert.That(manager.CountRequests(data.Identity(data.Requester), null, false, null, false, null), Is.EqualTo(2), "through the requester's access query");
			Assert.That(Column(manager.GetRequests(data.Identity(data.Requester), null, "open", "PI.DATE_OPEN", "DESC", 1, 1, false, null, false, null), "ID_PROCESS_INST"), Is.EqualTo(new[] { RuntimeTestData.SecondRequest }));
			Assert.That(manager.CountRequests(data.Identity(data.Outsider), null, false, null, false, null), Is.EqualTo(0));
		}

		[Test]
		public void PortalCountersOfEachUser() {
			var manager = new PortalsManager(data.Da);
			Assert.That(manager.CountProcessInstances(false, null, null, data.Requester, -1, false), Is.EqualTo(2));
			Assert.That(manager.CountActionsToDo(false, null, null, data.Assignee, -1, false), Is.EqualTo(2));
			// The true flag keeps only overdue actions, which leaves the first request's APPROVE.
			Assert.That(manager.CountActionsToDo(false, null, null, data.Assignee, -1, true), Is.EqualTo(1), "overdue only");
			Assert.That(manager.CountTeamActionToDo(false, null, null, data.TeamMember, -1, 1, false, false), Is.EqualTo(2));
			Assert.That(manager.CountActionsToDo(false, null, null, data.Outsider, -1, false), Is.EqualTo(0));
		}

		[Test]
		public void FeedCountsOnlyRequestsClosedAfterTheirLimitAsOverdue() {
			// Exec binds @P by default, so both requests of the test process are closed now.
			data.Exec("UPDATE WFPROCESS_INST SET ID_STATE='closed', DATE_CLOSE=@NOW WHERE ID_PROCESS=@P", "@NOW", System.DateTime.UtcNow);
			// Settings are read from the web.config two folders above the test directory.
			var settings = new Selnotec.Workflow.Engine.Settings(System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "web", "web.config"));
			// Both closed requests count. Only the first closed after its due date of one hour
			// ago, and the second has no due date, so 1 is overdue.
			System.Xml.XmlDocument feed = RssManager.GetCountersRss("http://localhost/show.aspx", "REQUEST_CLOSED_NB,REQUEST_CLOSED_OVERDUE_NB", string.Empty, string.Empty, null, false,
				data.Identity(data.Requester), new PortalsManager(data.Da), settings);
			Assert.That(feed.SelectNodes("rss/channel/item").Cast<System.Xml.XmlNode>().Select(item => item["category"].InnerText + "=" + item["description"].InnerText),
				Is.EqualTo(new[] { "REQUEST_CLOSED_NB=2", "REQUEST_CLOSED_OVERDUE_NB=1" }));
		}

		[Test]
		public void SupervisorFollowsTheRequestsAndActionsOfHisProcess() {
			WorkflowUserIdentity supervisor = data.Identity(data.Supervisor);
			// The supervisor's process list comes from his SUPERVISOR participant mapping.
			Assert.That(supervisor.ProcessesAsSupervisor.Keys.Cast<object>().Select(System.Convert.ToInt32), Has.Member(RuntimeTestData.ProcessId));
			var manager = new ManageInstancesManager(data.Da);
			// The supervised process ids are joined with commas for the In comparison on
			// PI.ID_PROCESS.
			var filters = new FilterCriteriaCollection {
				new FilterCriteria("ID_PROCESS_NOTADMIN", string.Join(",", supervisor.ProcessesAsSupervisor.Keys.Cast<object>()), "PI.ID_PROCESS", ComparisonOperators.In),
				new FilterCriteria("ID_STATE", "open")
			};
			Assert.That(manager.GetRequestListCount(filters, string.Empty, new Hashtable(), string.Empty, false, false, string.Empty), Is.EqualTo(2));
			DataSet requests = manager.GetRequestList(filters, string.Empty, new Hashtable(), string.Empty, "PI.ID_PROCESS_INST", "ASC", 1, 1, false, false, string.Empty);
			// Every test user has the last name Test.
			Assert.That(requests.Tables["List"].Rows[0]["LASTNAME"], Is.EqualTo("Test"));
			// With the overdue flag only the first request remains, through its overdue APPROVE.
			Assert.That(manager.GetRequestListCount(filters, string.Empty, new Hashtable(), string.Empty, true, false, string.Empty), Is.EqualTo(1), "one request has an overdue action");

			// Compares REVIEW against the upper-cased activity name.
			filters.Add(new FilterCriteria("ACTIVITY_NAME", "REVIEW", "UPPER(A.NAME)"));
			Assert.That(manager.GetActionListCount(filters, string.Empty, new Hashtable(), string.Empty, string.Empty, string.Empty, false, string.Empty), Is.EqualTo(2));
			// Descending by request id, the second request's REVIEW comes first.
			Assert.That(manager.GetActionList(filters, string.Empty, new Hashtable(), "AI.ID_PROCESS_INST", "DESC", string.Empty, 1, 1, string.Empty, string.Empty, false, string.Empty).Tables["List"].Rows[0]["ID_PROCESS_INST"],
				Is.EqualTo(RuntimeTestData.SecondRequest));
		}

		[Test]
		public void FollowUpOfARequestAndAnAction() {
			// The first request has no sub-process, so only the request itself is returned.
			DataSet requests = new RequestsFollowUpManager(data.Da).GetRequestWithSubProcess(RuntimeTestData.FirstRequest);
			Assert.That(Column(requests, "ID_PROCESS_INST"), Is.EqualTo(new[] { RuntimeTestData.FirstRequest }));
			DataSet requestData = new RequestsFollowUpManager(data.Da).GetAssociatedData(RuntimeTestData.SecondRequest, new FilterCriteriaCollection { new FilterCriteria("NAME", "AMOUNT") }, null, 0, 0);
			// The fixture stores each request's id as its AMOUNT value, so the second request
			// reads 990202 as a double.
			Assert.That(requestData.Tables["WFRELDATA"].Rows[0]["VALUE_NUMERIC"], Is.EqualTo((double)RuntimeTestData.SecondRequest));

			var actions = new ActionFollowUpManager(data.Da);
			DataSet action = actions.GetActivityInstanceInfos(new FilterCriteriaCollection {
				new FilterCriteria("ID_PROCESS_INST", RuntimeTestData.FirstRequest, "AI.ID_PROCESS_INST"), new FilterCriteria("ID_ACTIVITY_INST", 2, "AI.ID_ACTIVITY_INST") });
			Assert.That(action.Tables[0].Rows[0]["NAME"], Is.EqualTo("REVIEW"));
			// Only action 1 is linked to the data item in WFACTIVITY_INST_RELDATA.
			Assert.That(Column(actions.GetAssociatedData(RuntimeTestData.FirstRequest, 1, null, null, 0, 0), "ID_RELDATA"), Is.EqualTo(new[] { RuntimeTestData.DataId }));
			Assert.That(actions.GetAssociatedData(RuntimeTestData.FirstRequest, 2, null, null, 0, 0).Tables[0].Rows.Count, Is.EqualTo(0), "the review action has no data");
			// The team member takes part in REVIEW through the team participant; the outsider does
			// not.
			Assert.That(actions.IsActivityInstanceParticipant(data.TeamMember, RuntimeTestData.FirstRequest, 2, false), Is.True);
			Assert.That(actions.IsActivityInstanceParticipant(data.Outsider, RuntimeTestData.FirstRequest, 2, false), Is.False);
		}
	}
}
