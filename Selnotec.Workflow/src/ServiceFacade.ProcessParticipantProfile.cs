/*
 * Returns one participant profile of a process, identified by a composite global ID in the
 * payload. The ID is split into process and participant numbers, and the acting user is checked
 * for manager rights on that process. The participant row is then read from the read-only database
 * using a fixed column list, and the first match is shaped into an anonymous response with boolean
 * flags and global IDs. A missing ID throws ArgumentException, and an absent row throws
 * InvalidOperationException.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow
{
	partial class ServiceFacade
	{
		private object GetProcessParticipantProfile(WorkflowUserIdentity viewer, dynamic payload)
		{
			int processId;
			int participantId;

			GetProcessParticipantProfileNumbersFromPayload(payload, out processId, out participantId); // from global IDs to numbers

			#region Security

			bool isSameAsViewer;
			WorkflowUserIdentity initiator = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

			// Delegation mode is rejected even for administrators; otherwise the initiator must be
			// an administrator or a member of this process's manager group.
			if ((initiator.IsDelegationMode) || (!initiator.IsAdministrator && !initiator.IsMemberOfProcessManager(processId)))
				throw new UnauthorizedAccessException("Unauthorized access to the process participant profile.");

			#endregion

			FilterCriteriaCollection criteria = new FilterCriteriaCollection();
			criteria.Add(new FilterCriteria("ID_PROCESS", processId, "WFPROCESS_PARTICIPANT.ID_PROCESS"));
			criteria.Add(new FilterCriteria("ID_PARTICIPANT", participantId, "WFPROCESS_PARTICIPANT.ID_PARTICIPANT"));

			DataSet data = new ProcessParticipantsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString).GetParticipantsFromProcess(0, 0, GetProcessParticipantProfileTableColumns(), (KeyedList)null, criteria);

			// Only the first row of the default view is returned, so any further matches are
			// ignored.
			if (data.Tables[0].Rows.Count > 0)
				return GetProcessParticipantProfileResponse(data.Tables[0].DefaultView[0]); // converting specific IDs to global ones
			else
				throw new InvalidOperationException("The process participant profile does not exist.");
		}

		private object GetProcessParticipantProfiles(WorkflowUserIdentity viewer, dynamic payload)
		{
			// Shares the participant listing path and passes true as its third argument.
			return GetProcessParticipants(viewer, payload, true);
		}

		private static string[] GetProcessParticipantProfileTableColumns()
		{
			// The response reads these columns by their bare names, so every field it uses must
			// appear in this list.
			return new string[] { "WFPROCESS_PARTICIPANT.ID_PARTICIPANT", "WFPROCESS_PARTICIPANT.ID_PROCESS", "ID_PARTICIPANT_ROLE", "VIEW_GRAPHICS", "ACCESS_ALL_REQUESTS", "REASSIGN_ACTION", "CANCEL_REQUEST", "VIEW_STATISTICS", "SUPERVISOR_ACCESSRIGHTS", "DATASOURCE_QUERY", "COMMENTS_PERMISSIONS", "GLOBAL_SCOPE" };
		}

		private static object GetProcessParticipantProfileResponse(DataRowView row)
		{
			return new
			{
				id = RelativeIdToGlobalId(WorkflowSchemaTypes.ProcessParticipantProfile, row["ID_PROCESS"], row["ID_PARTICIPANT"]),
				role = DataAccess.GetStringFieldValue(row["ID_PARTICIPANT_ROLE"]),
				viewsFlowChart = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["VIEW_GRAPHICS"])),
				viewsAllRequests = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["ACCESS_ALL_REQUESTS"])),
				reassignsActions = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["REASSIGN_ACTION"])),
				cancelsRequests = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["CANCEL_REQUEST"])),
				viewsStatistics = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["VIEW_STATISTICS"])),
				viewsComments = (row["COMMENTS_PERMISSIONS"] != DBNull.Value) && DataAccess.GetStringFieldValue(row["COMMENTS_PERMISSIONS"]).Contains("R"),
				editsComments = (row["COMMENTS_PERMISSIONS"] != DBNull.Value) && DataAccess.GetStringFieldValue(row["COMMENTS_PERMISSIONS"]).Contains("W"),
				queryText = DataAccess.GetStringFieldValue(row["DATASOURCE_QUERY"]),
				processId = ToGlobalId(WorkflowSchemaTypes.Process, row["ID_PROCESS"]),
				participantId = ToGlobalId(ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["GLOBAL_SCOPE"])) ? WorkflowSchemaTypes.Group : WorkflowSchemaTypes.User, row["ID_PARTICIPANT"])
			};
		}

		private static void GetProcessParticipantProfileNumbersFromPayload(dynamic payload, out int processId, out int participantId) // convert from global IDs into local numbers
		{
			processId = -1;
			participantId = -1;

			if (ServiceFacade.HasProperty(payload.args, "id"))
			{
				string[] parts = FromGlobalIdToRelativeId(WorkflowSchemaTypes.ProcessParticipantProfile, (string)payload.args.id);

				// parts[0] is the process number and parts[1] the participant number; a
				// non-numeric part makes int.Parse throw FormatException, and fewer than two parts
				// throws IndexOutOfRangeException.
				processId = int.Parse(parts[0], CultureInfo.InvariantCulture);
				participantId = int.Parse(parts[1], CultureInfo.InvariantCulture);
			}
			else
				throw new ArgumentException("A ParticipantProfile ID is required.");
		}
	}
}
