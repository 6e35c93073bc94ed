/*
 * Builds the runtime fixture in the constructor and removes it in Dispose, both through one
 * DataAccess. Users get ids from MAX(ID_USER) + 1 upward, while the process, participants,
 * requests and data item use fixed ids. Exec binds @P and @D to the process and data ids for every
 * statement, so callers pass only the other parameters. Dispose deletes child tables before their
 * parents and also clears the users' views and preferences.
 */
using System;
using System.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;

namespace Selnotec.Tests.Runtime {
	/// <summary>
	/// One process with a requester, a team (self-service activity REVIEW), an assignee (activity
	/// APPROVE) and a supervisor, and two open requests with one action of each activity, written
	/// as the engine writes them; removed at the end.
	/// </summary>
	internal sealed class RuntimeTestData : IDisposable {
		/// <summary>
		/// Dispose deletes by these ids, so they must not match rows kept elsewhere in the test
		/// database.
		/// </summary>
		public const int ProcessId = 990100, RequesterParticipant = 990101, TeamParticipant = 990102, SupervisorParticipant = 990103;
		public const int FirstRequest = 990201, SecondRequest = 990202, DataId = 990301;
		public const string ProcessName = "RUNTIME_TEST_PROCESS";
		public readonly int Requester, Assignee, TeamMember, Supervisor, Outsider;
		public readonly DataAccess Da = new DataAccess(TestDatabase.ProviderName, TestDatabase.ConnectionString);

		public RuntimeTestData() {
			// MAX is NULL on an empty table and is read as 0, so the first id is then 1.
			int first = DataAccess.GetInt32FieldValue(Da.ExecuteScalar("SELECT MAX(ID_USER) FROM USERS", new Hashtable()), 0) + 1;
			Requester = AddUser(first, "rt_requester"); Assignee = AddUser(first + 1, "rt_assignee"); TeamMember = AddUser(first + 2, "rt_team");
			Supervisor = AddUser(first + 3, "rt_supervisor"); Outsider = AddUser(first + 4, "rt_outsider");
			Exec("INSERT INTO WFPROCESS (ID_PROCESS, NAME, DESCRIPTION, VERSION, ID_PROCESS_STATUS, TEST, NOTIFY_COMPLETE) VALUES (@P, @NAME, 'Runtime test', 1, 'ACTIVE', 'N', 'Y')", "@NAME", ProcessName);
			AddParticipant(RequesterParticipant, "REQUESTER", Requester);
			AddParticipant(TeamParticipant, "ACTOR", TeamMember);
			AddParticipant(SupervisorParticipant, "SUPERVISOR", Supervisor);
			// Both activities belong to the team participant and differ only in name, id and
			// assignment type.
			Exec("INSERT INTO WFACTIVITY (ID_PROCESS, ID_ACTIVITY, NAME, ID_ACTIVITY_TYPE, ID_PARTICIPANT, ID_ASSIGN_TYPE, VISIBLE) VALUES (@P, 1, 'APPROVE', 'MANUAL', @PART, 'PUSH_AUTO_HUMAN', 'Y')", "@PART", TeamParticipant);
			Exec("INSERT INTO WFACTIVITY (ID_PROCESS, ID_ACTIVITY, NAME, ID_ACTIVITY_TYPE, ID_PARTICIPANT, ID_ASSIGN_TYPE, VISIBLE) VALUES (@P, 2, 'REVIEW', 'MANUAL', @PART, 'PULL', 'Y')", "@PART", TeamParticipant);
			Exec("INSERT INTO WFRELDATA (ID_RELDATA, ID_PROCESS, NAME, ID_DATATYPE) VALUES (@D, @P, 'AMOUNT', 'NUMERIC')");
			Exec("INSERT INTO WFPROCESS_RELDATA (ID_PROCESS, ID_RELDATA, VISIBLE, DISP_LIST, DISP_ORDER) VALUES (@P, @D, 'Y', 'Y', 1)");
			foreach (int request in new[] { FirstRequest, SecondRequest }) {
				// request - SecondRequest - 2 gives -3 hours for the first request and -2 for the
				// second, so the first is always the older one.
				DateTime opened = DateTime.UtcNow.AddHours(request - SecondRequest - 2);
				// Only the first request gets a due date, one hour in the past, which makes it and
				// its APPROVE overdue; the second request's limit is null.
				Exec("INSERT INTO WFPROCESS_INST (ID_PROCESS_INST, ID_PROCESS, NAME, ID_STATE, ID_SUBSTATE, DATE_OPEN, DATE_LIMIT, ID_USER_REQUESTER, TEST) VALUES (@R, @P, 'Request', 'open', 'running', @OPEN, @LIMIT, @U, 'N')",
					"@R", request, "@OPEN", opened, "@LIMIT", request == FirstRequest ? (object)DateTime.UtcNow.AddHours(-1) : null, "@U", Requester);
				// APPROVE goes to the assignee; the REVIEW below has no assignee and no due date.
				Exec("INSERT INTO WFACTIVITY_INST (ID_PROCESS_INST, ID_ACTIVITY_INST, ID_PROCESS, ID_ACTIVITY, NAME, ID_STATE, ID_SUBSTATE, DATE_OPEN, DATE_LIMIT, ID_USER_ASSIGNEE, ID_USER_REQUESTER) VALUES (@R, 1, @P, 1, 'APPROVE', 'open', 'not_running.not_started', @OPEN, @LIMIT, @U, @REQ)",
					"@R", request, "@OPEN", opened, "@LIMIT", request == FirstRequest ? (object)DateTime.UtcNow.AddHours(-1) : null, "@U", Assignee, "@REQ", Requester);
				Exec("INSERT INTO WFACTIVITY_INST (ID_PROCESS_INST, ID_ACTIVITY_INST, ID_PROCESS, ID_ACTIVITY, NAME, ID_STATE, ID_SUBSTATE, DATE_OPEN, ID_USER_REQUESTER) VALUES (@R, 2, @P, 2, 'REVIEW', 'open', 'not_running.not_started', @OPEN, @REQ)",
					"@R", request, "@OPEN", opened, "@REQ", Requester);
				// The dataset id and its numeric value both equal the request id, so tests can
				// tell each request's AMOUNT apart.
				Exec("INSERT INTO WFDATASET (ID_DATASET, ID_DATATYPE) VALUES (@R, 'NUMERIC')", "@R", request);
				Exec("INSERT INTO WFDATASET_VALUE (ID_DATASET, NUM_VALUE, VALUE_NUMERIC) VALUES (@R, 1, @R)", "@R", request);
				Exec("INSERT INTO WFPROCESS_INST_RELDATA (ID_PROCESS_INST, ID_RELDATA, DIRECTION, ID_DATASET) VALUES (@R, @D, 'INOUT', @R)", "@R", request);
				// Only action 1 gets an input link to the data item.
				Exec("INSERT INTO WFACTIVITY_INST_RELDATA (ID_PROCESS_INST, ID_ACTIVITY_INST, ID_RELDATA, DIRECTION, ID_DATASET) VALUES (@R, 1, @D, 'IN', @R)", "@R", request);
			}
		}

		/// <summary>
		/// Built anew on each call from the database.
		/// </summary>
		public WorkflowUserIdentity Identity(int userId) {
			return new WorkflowUserIdentity(userId, TestDatabase.ProviderName, TestDatabase.ConnectionString);
		}

		private int AddUser(int id, string username) {
			// FIRSTNAME repeats the user name, and every user is in directory 1 with the last name
			// Test.
			Exec("INSERT INTO USERS (ID_USER, ID_DIRECTORY, USERNAME, FIRSTNAME, LASTNAME, ACTIVE, ARCHIVE) VALUES (@ID, 1, @NAME, @NAME, 'Test', 'Y', 'N')", "@ID", id, "@NAME", username);
			return id;
		}

		private void AddParticipant(int participantId, string role, int userId) {
			// Writes the participant, its role in the process and one mapping to the user.
			Exec("INSERT INTO WFPARTICIPANT (ID_PARTICIPANT, NAME, ID_PROCESS, ID_PARTICIPANT_TYPE) VALUES (@ID, @ROLE, @P, 'ROLE')", "@ID", participantId, "@ROLE", role);
			Exec("INSERT INTO WFPROCESS_PARTICIPANT (ID_PROCESS, ID_PARTICIPANT, ID_PARTICIPANT_ROLE) VALUES (@P, @ID, @ROLE)", "@ID", participantId, "@ROLE", role);
			Exec("INSERT INTO WFPARTICIPANT_MAPTO (ID_PARTICIPANT, NUM_MAPTO, MAPTO, ID_USER, COORDINATOR) VALUES (@ID, 1, 'USERS', @U, 'N')", "@ID", participantId, "@U", userId);
		}

		public void Exec(string sql, params object[] nameValues) {
			Hashtable parameters = new Hashtable { { "@P", ProcessId }, { "@D", DataId } };
			for (int i = 0; i < nameValues.Length; i += 2)
				parameters[nameValues[i]] = nameValues[i + 1];
			Da.ExecuteNonQuery(sql, parameters);
		}

		public void Dispose() {
			string requests = FirstRequest + "," + SecondRequest;
			// Deletes the requests' rows children first: data links, actions, comments, then the
			// instances. The datasets go after their links.
			foreach (string table in new[] { "WFACTIVITY_INST_RELDATA", "WFPROCESS_INST_RELDATA", "WFACTIVITY_INST", "WFPROCESS_INST_COMMENT", "WFPROCESS_INST" })
				Da.ExecuteNonQueryDirect("DELETE FROM " + table + " WHERE ID_PROCESS_INST IN (" + requests + ")");
			Da.ExecuteNonQueryDirect("DELETE FROM WFDATASET_VALUE WHERE ID_DATASET IN (" + requests + ")");
			Da.ExecuteNonQueryDirect("DELETE FROM WFDATASET WHERE ID_DATASET IN (" + requests + ")");
			// Then the process definition tables, ending with WFPROCESS itself.
			foreach (string table in new[] { "WFPROCESS_RELDATA", "WFRELDATA", "WFACTIVITY", "WFPROCESS_PARTICIPANT", "WFPARTICIPANT", "WFPROCESS" })
				Da.ExecuteNonQueryDirect("DELETE FROM " + table + " WHERE ID_PROCESS=" + ProcessId);
			// Participant mappings are selected by participant id.
			Da.ExecuteNonQueryDirect("DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_PARTICIPANT IN (" + RequesterParticipant + "," + TeamParticipant + "," + SupervisorParticipant + ")");
			// Each user's USERS_VIEWS and USERS_PREFS rows go before the user row.
			foreach (int user in new[] { Requester, Assignee, TeamMember, Supervisor, Outsider }) {
				Da.ExecuteNonQueryDirect("DELETE FROM USERS_VIEWS WHERE ID_USER=" + user);
				Da.ExecuteNonQueryDirect("DELETE FROM USERS_PREFS WHERE ID_USER=" + user);
				Da.ExecuteNonQueryDirect("DELETE FROM USERS WHERE ID_USER=" + user);
			}
		}
	}
}
