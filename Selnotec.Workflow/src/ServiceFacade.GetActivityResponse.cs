/*
 * Builds activity responses for the service facade. It turns an activity data row into an
 * anonymous response object, answers whether an activity has quick-approval parameters or is a
 * form activity, and supplies the column list for activity queries. Both yes/no checks follow one
 * order: read the process and activity numbers from the payload, resolve the operation user, and
 * require process access for that user and, when it differs, for the viewer too, before querying.
 * GetActivityResponse reads the same thirteen columns that GetActivityTableColumns lists.
 */
namespace Selnotec.Workflow
{
    using System;
    using System.Data;
    using Selnotec.My.Data;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Processes.Design;
    using ProcessesManager = Selnotec.Workflow.Engine.ProcessesManager;
    using Selnotec.Workflow.Security;

    public partial class ServiceFacade
    {
        /// <summary>
        /// Maps one activity row to the response shape, converting each row id to a global id of
        /// the matching schema type. It echoes userId and onBehalfOf back from the payload args.
        /// </summary>
        private object GetActivityResponse(DataRowView row, dynamic payload, WorkflowUserIdentity user)
        {
            // This manager uses the read-only connection and is only consulted for SUBFLOW
            // activities.
            var proDefMgr = new ProcessDefinitionsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);
            var execType = DataAccess.GetStringFieldValue(row["ID_EXEC_TYPE"]);
            var id = RelativeIdToGlobalId(WorkflowSchemaTypes.Activity, row["ID_PROCESS"], row["ID_ACTIVITY"]);
            var name = DataAccess.GetStringFieldValue(row["NAME"]);
            var description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]);
            var activityType = DataAccess.GetStringFieldValue(row["ID_ACTIVITY_TYPE"]);
            var processId = ToGlobalId(WorkflowSchemaTypes.Process, row["ID_PROCESS"]);
            // Only SUBFLOW activities get a sub-process id, looked up from the process and
            // activity numbers, with -1 as the fallback when a field can't be read as an integer.
            // Every other type yields null.
            var subProcessId = (DataAccess.GetStringFieldValue(row["ID_ACTIVITY_TYPE"]) != "SUBFLOW")
                ? null
                : ToGlobalIdOrNull(WorkflowSchemaTypes.Process, (object)proDefMgr.GetSubProcessActivityProcessIdentifier(DataAccess.GetInt32FieldValue(row["ID_PROCESS"], -1), DataAccess.GetInt32FieldValue(row["ID_ACTIVITY"], -1)));
            // A null or empty exec type gives no role, "ASYNCHR" gives INDEPENDENT, and any other
            // non-empty value, e.g. "SYNCHR", gives EMBEDDED.
            var processRole = string.IsNullOrEmpty(execType)
                ? (string)null
                : execType == "ASYNCHR"
                    ? "INDEPENDENT"
                    : "EMBEDDED";
            // The GLOBAL_SCOPE literal decides whether the participant id is treated as a global
            // or a process-local participant.
            var roleId = ToGlobalIdOrNull(
                ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["GLOBAL_SCOPE"]))
                    ? WorkflowSchemaTypes.GlobalParticipant
                    : WorkflowSchemaTypes.LocalProcessParticipant,
                row["ID_PARTICIPANT"]);
            // The application id is exposed only to administrators or process folder managers. A
            // DBNull column also yields null.
            var applicationId = (!user.IsAdministrator && !user.IsProcessFolderManager)
                ? null
                : (row["ID_APPLICATION"] == DBNull.Value) ? null : ToGlobalId(WorkflowSchemaTypes.Application, row["ID_APPLICATION"]);
            var details = new { HelpText = DataAccess.GetStringFieldValue(row["HELP"]), HelpMailLink = DataAccess.GetStringFieldValue(row["HELP_MAIL"]), HelpLink = DataAccess.GetStringFieldValue(row["HELP_LINK"]) };
            var visible = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["VISIBLE"]));
            // If these args are absent from the payload, the fields come back as null.
            string userId = HasProperty(payload.args, "userId") ? (string)payload.args.userId : null;
            string onBehalfOf = HasProperty(payload.args, "onBehalfOf") ? (string)payload.args.onBehalfOf : null;

            return new
            {
                id,
                name,
                description,
                activityType,
                processId,
                subProcessId,
                processRole,
                roleId,
                applicationId,
                details,
                visible,
                userId = userId,
                onBehalfOf = onBehalfOf
            };
        }

        /// <summary>
        /// Returns a boxed boolean that is true only when the activity's parameters include all
        /// three quick-approval entries.
        /// </summary>
        private object HasQuickApprovalActivity(WorkflowUserIdentity viewer, dynamic payload)
        {
            int processId;
            int activityId;
            GetActivityNumberFromPayload(payload, out processId, out activityId);

            bool isSameAsViewer;
            WorkflowUserIdentity operationUser = this.GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
            if (!operationUser.HasProcessAccess(processId))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the activity.");
            }

            // When the operation runs as the viewer, the check above covers the caller; otherwise
            // the caller must hold access too, so both identities are verified.
            if (!isSameAsViewer && !viewer.HasProcessAccess(processId))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the activity.");
            }

            ProcessesManager mgr = new ProcessesManager(this.settings, (DataAccess)null);
            var activityParametersDataSet = mgr.GetActivityQuickApprovalParameters(processId, activityId);
            // Each Select counts rows with that PARAM name. One match per name is enough, and a
            // single missing name makes the result false.
            return activityParametersDataSet.Tables["WFACTIVITY_PARAM"].Select("PARAM='Q1_KEYWORDS_1'").Length > 0
                && activityParametersDataSet.Tables["WFACTIVITY_PARAM"].Select("PARAM='Q1_RESULT_1'").Length > 0
                && activityParametersDataSet.Tables["WFACTIVITY_PARAM"].Select("PARAM='Q1_RETURN_FIELDNAME'").Length > 0;
        }

        /// <summary>
        /// Returns a boxed boolean that is true when the activity's first application row is named
        /// "EFORMASPX".
        /// </summary>
        private object IsFormActivity(WorkflowUserIdentity viewer, dynamic payload)
        {
            int processId;
            int activityId;
            GetActivityNumberFromPayload(payload, out processId, out activityId);

            bool isSameAsViewer;
            WorkflowUserIdentity operationUser = this.GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
            if (!operationUser.HasProcessAccess(processId))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the activity.");
            }

            if (!isSameAsViewer && !viewer.HasProcessAccess(processId))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the activity.");
            }

            // Both criteria are combined, so the lookup targets the single activity within its
            // process.
            var criteria = new FilterCriteriaCollection
            {
                new FilterCriteria("ID_ACTIVITY", (object)activityId, ComparisonOperators.Equal),
                new FilterCriteria("ID_PROCESS", (object)processId, ComparisonOperators.Equal),
            };
            var ds = new ProcessWorkflowsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString).GetActivityApplication(new[] { "NAME" }, criteria);

            // The row-count check avoids indexing an empty table, and an activity without an
            // application gives false. A missing NAME falls back to an empty string, which also
            // gives false.
            return ds.Tables["WFACTIVITY_WFAPPLICATION"].Rows.Count > 0 &&
                DataAccess.GetStringFieldValue(ds.Tables["WFACTIVITY_WFAPPLICATION"].Rows[0], "NAME", string.Empty) == "EFORMASPX";
        }

        /// <summary>
        /// Lists the activity columns in the order the response mapping expects. A new array is
        /// built on each call, so a caller can change its copy without affecting others.
        /// </summary>
        private static string[] GetActivityTableColumns()
        {
            var tableColumns = new string[]
            {
                "ID_PROCESS",
                "ID_ACTIVITY",
                "NAME",
                "DESCRIPTION",
                "ID_ACTIVITY_TYPE",
                "HELP",
                "HELP_LINK",
                "HELP_MAIL",
                "ID_APPLICATION",
                "ID_PARTICIPANT",
                "GLOBAL_SCOPE",
                "VISIBLE",
                "ID_EXEC_TYPE",
            };
            return tableColumns;
        }
    }
}
