/*
 * Turns database rows into the anonymous response objects the resolvers return: delegations,
 * delegable participants and actions. Numeric keys become global ids through WorkflowSchemaTypes,
 * and nullable ones go through ToGlobalIdOrNull. Dates pass through ToIsoDate. Action rows can
 * come from lists that name their columns differently, so the action builder reads every column
 * through a name map.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// The delegation columns GetDelegation and GetDelegations ask the manager for, read back
        /// by GetDelegationResponse.
        /// </summary>
        private string[] GetDelegationTableColumns()
        {
            return new string[] { "ID_DELEGATE", "ID_USER", "LASTNAME", "FIRSTNAME", "ID_USER_DELEGATE", "DELEGATED_USER_LASTNAME", "DELEGATED_USER_FIRSTNAME", "ID_PROCESS", "PROCESS_NAME", "ID_PARTICIPANT", "PARTICIPANT_NAME", "DATE_BEGIN", "DATE_END" };
        }

        /// <summary>
        /// A delegation without process and participant covers all of the user's processes, so
        /// both ids are null for it.
        /// </summary>
        private object GetDelegationResponse(DataRowView row)
        {
            // Names are joined first name, space, last name and trimmed. A blank first name
            // therefore yields just the last name, and two blanks yield an empty string.
            return new
            {
                id = ToGlobalId(WorkflowSchemaTypes.Delegation, row["ID_DELEGATE"]),
                delegatorId = ToGlobalId(WorkflowSchemaTypes.User, row["ID_USER"]),
                delegatorName = (DataAccess.GetStringFieldValue(row["FIRSTNAME"]) + " " + DataAccess.GetStringFieldValue(row["LASTNAME"])).Trim(),
                delegateeId = ToGlobalId(WorkflowSchemaTypes.User, row["ID_USER_DELEGATE"]),
                delegateeName = (DataAccess.GetStringFieldValue(row["DUFNAME"]) + " " + DataAccess.GetStringFieldValue(row["DULNAME"])).Trim(),
                processId = ToGlobalIdOrNull(WorkflowSchemaTypes.Process, row["ID_PROCESS"]),
                processName = DataAccess.GetStringFieldValue(row["PROCESS_NAME"]),
                participantId = ToGlobalIdOrNull(WorkflowSchemaTypes.LocalProcessParticipant, row["ID_PARTICIPANT"]),
                participantName = DataAccess.GetStringFieldValue(row["PARTICIPANT_NAME"]),
                startDate = ToIsoDate(row["DATE_BEGIN"]),
                endDate = ToIsoDate(row["DATE_END"])
            };
        }

        private static object GetDelegableParticipantsResponse(DataRowView row)
        {
            // The id joins process and participant numbers, so one participant of two processes
            // gets two distinct ids.
            return new
            {
                id = RelativeIdToGlobalId(WorkflowSchemaTypes.DelegableProcessParticipant, row["ID_PROCESS"], row["ID_PARTICIPANT"]),
                processId = ToGlobalId(WorkflowSchemaTypes.Process, row["ID_PROCESS"]),
                processName = DataAccess.GetStringFieldValue(row["PROCESS_NAME"]),
                processDescription = DataAccess.GetStringFieldValue(row["PROCESS_DESCRIPTION"]),
                participantId = ToGlobalId(WorkflowSchemaTypes.LocalProcessParticipant, row["ID_PARTICIPANT"]),
                participantName = DataAccess.GetStringFieldValue(row["PARTICIPANT_NAME"]),
                participantDescription = DataAccess.GetStringFieldValue(row["PARTICIPANT_DESCRIPTION"])
            };
        }

        /// <summary>
        /// Builds the response for one action row. The action lists name some columns otherwise
        /// (AI_NAME, ACTIVITY_NAME…): uniqueFKsToNames maps a column name to the one the row
        /// holds, and a column the row lacks reads as null. Super-user rights apply only to a
        /// supervisor's list and never in delegation mode.
        /// </summary>
        private dynamic GetActionResponse(DataRow row, Hashtable uniqueFKsToNames, bool isSupervisor, WorkflowUserIdentity user, dynamic payload)
        {
            // The lambda reads a column through the name map and answers null for a missing
            // column, so the DataAccess readers below fall back to their defaults rather than
            // throwing.
            Func<string, object> field = name =>
            {
                string column = uniqueFKsToNames.ContainsKey(name) ? (string)uniqueFKsToNames[name] : name;
                return row.Table.Columns.Contains(column) ? row[column] : null;
            };
            // Each of these numbers is -1 when the column is missing or empty.
            int requestNumber = DataAccess.GetInt32FieldValue(field("ID_PROCESS_INST"), -1);
            int actionNumber = DataAccess.GetInt32FieldValue(field("ID_ACTIVITY_INST"), -1);
            int processId = DataAccess.GetInt32FieldValue(field("ID_PROCESS"), -1);
            // For example, a supervisor list, outside delegation mode, for a user who is a super
            // user of process 3, gives SUPERUSER=Y in formUrl; any false part gives N.
            bool isSuperUser = isSupervisor && !user.IsDelegationMode && user.IsProcessSuperUser(processId);

            // processId is null for -1. Status is upper-cased, and subStatus also turns dots into
            // underscores, so "a.b" becomes "A_B". onBehalfOf echoes the args value when present.
            return new
            {
                id = RelativeIdToGlobalId(WorkflowSchemaTypes.Action, requestNumber, actionNumber),
                requestId = ToGlobalId(WorkflowSchemaTypes.Request, requestNumber),
                requestNumber,
                actionNumber,
                processId = processId < 0 ? null : ToGlobalId(WorkflowSchemaTypes.Process, processId),
                name = DataAccess.GetStringFieldValue(field("NAME")),
                description = DataAccess.GetStringFieldValue(field("DESCRIPTION")),
                status = DataAccess.GetStringFieldValue(field("ID_STATE"), string.Empty).ToUpperInvariant(),
                subStatus = DataAccess.GetStringFieldValue(field("ID_SUBSTATE"), string.Empty).Replace(".", "_").ToUpperInvariant(),
                openedAt = ToIsoDate(field("DATE_OPEN")),
                closedAt = ToIsoDate(field("DATE_CLOSE")),
                limit = ToIsoDate(field("DATE_LIMIT")),
                requesterId = ToGlobalIdOrNull(WorkflowSchemaTypes.User, field("ID_USER_REQUESTER")),
                assigneeId = ToGlobalIdOrNull(WorkflowSchemaTypes.User, field("ID_USER_ASSIGNEE")),
                formUrl = string.Format(CultureInfo.InvariantCulture, "{0}?QUERY=ACTIVITY_INSTANCE_FORM&ID_PROCESS_INST={1}&ID_ACTIVITY_INST={2}&SUPERUSER={3}&INLINE=Y", settings.PortalUrl, requestNumber, actionNumber, isSuperUser ? "Y" : "N"),
                onBehalfOf = HasProperty(payload.args, "onBehalfOf") ? (string)payload.args.onBehalfOf : null
            };
        }
    }
}
