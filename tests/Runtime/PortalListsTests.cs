/*
 * Covers saved views with their export and import, advanced search, the new-request list, the home
 * to-do list and request data, delegations, and the diagnostic lists, all on RuntimeTestData's
 * requests. TearDown first removes the requester's view mappings and delegations, which Dispose
 * does not clear, and then the fixture deletes its own rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Tests.Runtime {
	[TestFixture]
	public class PortalListsTests {
		private RuntimeTestData data;

		[SetUp]
		public void AddRequests() { data = new RuntimeTestData(); }

		[TearDown]
		public void RemoveRequests() {
			data.Exec("DELETE FROM USERS_VIEWS_MAPTO WHERE ID_USER=@U", "@U", data.Requester);
			data.Exec("DELETE FROM WFDELEGATE WHERE ID_USER=@U", "@U", data.Requester);
			data.Dispose();
		}

		[Test]
		public void SharedViewIsListedForParticipantsOnlyAndSurvivesExportAndImport() {
			var views = new ViewsListManager(data.Da);
			// Saves a view on the test process that is shared with the team participant, and
			// returns its number for the export.
			int number = views.SaveView(data.Requester, "My view", "ACTIONS_LIST", "<value/>", RuntimeTestData.ProcessId, true, true, new List<int> { RuntimeTestData.TeamParticipant });
			// Only users mapped to a sharing participant see the view: the team member does, the
			// outsider doesn't.
			Assert.That(views.CountListOfView(null, data.TeamMember, 1, false), Is.EqualTo(1));
			Assert.That(views.CountListOfView(null, data.Outsider, 1, false), Is.EqualTo(0));
			DataTable listed = views.GetListOfViews(1, 10, null, null, null, data.TeamMember, 1, false).Tables["USERS_VIEWS"];
			Assert.That(listed.Rows[0]["DESCRIPTION"], Is.EqualTo("My view"));

			var document = new XmlDocument();
			// Exports the view as the requester and imports it for the outsider, who then has one
			// copy that keeps the sharing participant.
			document.LoadXml(views.ExportListToXml(number, "1.0.0", data.Requester));
			Assert.That(views.ImportListFromXml(document, data.Outsider), Is.EqualTo("ImportViewSuccess"));
			List<View> imported = views.GetListOfSerializableViews(data.Outsider, 1, false);
			Assert.That(imported.Count, Is.EqualTo(1));
			Assert.That(imported[0].ParticipantsOfSharing, Is.EqualTo(new[] { RuntimeTestData.TeamParticipant }));
			// TearDown does not remove the outsider's mapping, so it is removed here.
			data.Exec("DELETE FROM USERS_VIEWS_MAPTO WHERE ID_USER=@U", "@U", data.Outsider);
		}

		[Test]
		public void AdvancedSearchFindsAssignedAndTeamActionsAndRequests() {
			var search = new AdvancedSearchesManager(data.Da);
			// Runs the same query for both users, with an assignee filter on each.
			foreach (int user in new[] { data.Assignee, data.TeamMember }) {
				var conditions = new FilterCriteriaCollection {
					new FilterCriteria("ID_USER_ASSIGNEE", user, "AI.ID_USER_ASSIGNEE", ComparisonOperators.Equal),
					new FilterCriteria("ID_DIRECTORY", 1, "ID_DIRECTORY", ComparisonOperators.Equal)
				};
				DataTable actions = search.GetActionList(conditions, null, string.Empty, null, "AI.NAME", "ASC", -1, -1, false).Tables["List"];
				Assert.That(actions.Rows.Count, Is.EqualTo(2));
				// Sorted by name, APPROVE would come first. The team member's two rows are
				// therefore the unassigned REVIEW actions of his team, while the assignee's first
				// row is APPROVE.
				Assert.That(actions.Rows[0]["NAME"], Is.EqualTo(user == data.Assignee ? "APPROVE" : "REVIEW"));
			}
			var requester = new FilterCriteriaCollection { new FilterCriteria("ID_USER_REQUESTER", data.Requester, "PI.ID_USER_REQUESTER", ComparisonOperators.Equal) };
			Assert.That(search.GetRequestListCount(requester, null, string.Empty, null), Is.EqualTo(2));
		}

		[Test]
		public void NewRequestListHoldsOnlyTheRequestersProcesses() {
			var newRequests = new NewRequestsManager(data.Da);
			// Passing the test process id finds it once; the id -1 finds none.
			Assert.That(newRequests.CountNewProcesses(false, RuntimeTestData.ProcessId.ToString(), false, string.Empty), Is.EqualTo(1));
			Assert.That(newRequests.CountNewProcesses(false, "-1", false, string.Empty), Is.EqualTo(0));
			Assert.That(newRequests.GetProcesses(false, RuntimeTestData.ProcessId.ToString(), false, string.Empty, null, 1, 10).Tables["WFPROCESS_CATEGORY"].Rows[0]["NAME"], Is.EqualTo(RuntimeTestData.ProcessName));
		}

		[Test]
		public void HomeListAndRequestDataOfTheAssigneesActions() {
			// Both APPROVE actions of the assignee are in the to-do table.
			DataTable actions = new PortalsManager(data.Da).GetActionTodoDataSet(false, "-1", "-1", data.Assignee, data.Assignee).Tables["ACTION_TODO"];
			Assert.That(actions.Rows.Count, Is.EqualTo(2));
			var requests = new List<int> { RuntimeTestData.FirstRequest };
			DataTable values = new Selnotec.Workflow.Processes.Runtime.Helper(TestDatabase.ProviderName, TestDatabase.ConnectionString).GetRequestData(null, null, "AMOUNT", requests).Tables[0];
			Assert.That(values.Rows.Count, Is.EqualTo(1));
			// The AMOUNT of the first request equals the request's own id, as the fixture writes
			// it.
			Assert.That(values.Rows[0]["DATA_VALUE_NUMERIC"], Is.EqualTo((double)RuntimeTestData.FirstRequest));
		}

		[Test]
		public void DelegationIsListedWhileActive() {
			// A delegation without dates is counted as active.
			data.Exec("INSERT INTO WFDELEGATE (ID_DELEGATE, ID_USER, ID_USER_DELEGATE, ID_PROCESS, ID_PARTICIPANT) VALUES (990401, @U, @D, @P, @PART)",
				"@U", data.Requester, "@D", data.Assignee, "@PART", RuntimeTestData.RequesterParticipant);
			var delegations = new DelegationsManager(data.Da);
			Assert.That(delegations.CountDelegations(data.Requester, null, RuntimeTestData.ProcessId, true), Is.EqualTo(1));
			DataTable listed = delegations.GetDelegations(data.Requester, null, null, true, null, 1, 10).Tables[0];
			// The delegatee's first name is shown, which AddUser sets to the user name.
			Assert.That(listed.Rows[0]["DELEGATEE_FIRSTNAME"], Is.EqualTo("rt_assignee"));
			// A period that ended two days ago no longer counts.
			data.Exec("UPDATE WFDELEGATE SET DATE_BEGIN=@B, DATE_END=@E WHERE ID_DELEGATE=990401", "@B", System.DateTime.UtcNow.AddDays(-3), "@E", System.DateTime.UtcNow.AddDays(-2));
			Assert.That(delegations.CountDelegations(data.Requester, null, null, true), Is.EqualTo(0));
		}

		[Test]
		public void DiagnosticListsStuckRequestsAndActionsInError() {
			// All actions of the first request are closed while the request stays open, which
			// lists it as stuck; the second still has open actions and is not listed.
			data.Exec("UPDATE WFACTIVITY_INST SET ID_STATE='closed' WHERE ID_PROCESS_INST=@R", "@R", RuntimeTestData.FirstRequest);
			// The error message on one action of the second request puts that request in the error
			// list.
			data.Exec("UPDATE WFACTIVITY_INST SET APP_ERROR_MSG='failed' WHERE ID_PROCESS_INST=@R AND ID_ACTIVITY_INST=1", "@R", RuntimeTestData.SecondRequest);
			var diagnostic = new DiagnosticManager(TestDatabase.ProviderName, TestDatabase.ConnectionString);
			Assert.That(diagnostic.GetStuckRequests().Tables["STUCK_REQUESTS"].Select("ID_PROCESS_INST=" + RuntimeTestData.FirstRequest).Length, Is.EqualTo(1));
			Assert.That(diagnostic.GetStuckRequests().Tables["STUCK_REQUESTS"].Select("ID_PROCESS_INST=" + RuntimeTestData.SecondRequest).Length, Is.EqualTo(0));
			Assert.That(diagnostic.GetErrorsActivities().Tables["ERROR_ACTIVITIES"].Select("ID_PROCESS_INST=" + RuntimeTestData.SecondRequest)[0]["APP_ERROR_MSG"], Is.EqualTo("failed"));
		}
	}
}
