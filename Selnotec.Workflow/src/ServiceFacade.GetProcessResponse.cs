/*
 * Turns rows of the process table into client-facing process records and answers whether a user
 * may start a request for a given process. GetProcessTableColumns lists the columns that
 * GetProcessResponse reads from each DataRowView. General fields go to every caller, while
 * administrative settings and export links appear only for administrators or managers of that
 * process. When the user acts in delegation mode, the portal links carry that user's id as the
 * delegator. CanCreateRequest resolves a global id to a numeric process id and checks permission
 * against the operation's effective user.
 */
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Data;
using System.Web;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// The first entry is table-qualified, while GetProcessResponse reads the same value by the
        /// bare name ID_PROCESS.
        /// </summary>
        private static string[] GetProcessTableColumns()
        {
            return new string[]
            {
                "WFPROCESS.ID_PROCESS"
                , "NAME"
                , "VERSION"
                , "DESCRIPTION"
                , "DATE_UPDATE"
                , "ID_USER_UPDATE"
                , "ID_PROCESS_STATUS"
                , "HELP"
                , "HELP_LINK"
                , "HELP_MAIL"
                , "ACCESSLEVEL"
                , "ID_FOLDER"
                , "ARCHIVE_ACTIVITY_RESULT"
                , "BUILTIN_FORM"
                , "RELDATA_STOREINDB"
                , "SUBFLOW"
                , "LIMIT"
                , "ID_DURATION_UNIT"
                , "DURATION_WORKHOUR"
                , "NOTIFY_COMPLETE"
                , "XPDL_WF"
            };
        }
        /// <summary>
        /// Builds one process record from a row selected with the columns above, so every row field
        /// it indexes must be present in that selection.
        /// </summary>
        private object GetProcessResponse(DataRowView row, WorkflowUserIdentity user, dynamic payload)
        {
            var args = payload.args;
            // A missing or null ID_PROCESS becomes -1, which then flows into the generated URLs
            // and the global id.
            int processId = DataAccess.GetInt32FieldValue(row["ID_PROCESS"], -1);
            // This flag gates every administrative field below; callers without it get null for
            // those fields, -1 for deadlineDuration and no export block.
            bool administratorOrManager = user.IsAdministrator || user.IsMemberOfProcessManager(processId);
            // The unit is resolved for every row, even when the caller will not see it.
            string limitUnit = new ProcessDefinitionsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString).GetLimitTimeUnitValue(DataAccess.GetStringFieldValue(row["ID_DURATION_UNIT"]));
            string processName = DataAccess.GetStringFieldValue(row["NAME"]);
            int processVersion = DataAccess.GetInt32FieldValue(row["VERSION"], -1);
            // Example: with processId 42 and delegation mode on, startUrl becomes PortalUrl
            // followed by "?QUERY=PROCESS_START&ID_PROCESS=42&BACKURL_CANCEL=&BACKURL_SUBMIT=",
            // then the URL-encoded portal back URL, then "&ID_USER_DELEGATOR=" and the user's id.
            // The export filename for a process named Leave at version 3 is "Leavev3.xml". The
            // userId and onBehalfOf values are copied unchanged from the request args, or set to
            // null when absent.
            return new
            {
                id = ToGlobalId(WorkflowSchemaTypes.Process, processId),
                name = processName,
                version = processVersion,
                description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]),
                status = DataAccess.GetStringFieldValue(row["ID_PROCESS_STATUS"]),
                startUrl = settings.PortalUrl + "?QUERY=PROCESS_START&ID_PROCESS=" + processId + "&BACKURL_CANCEL=&BACKURL_SUBMIT=" + HttpUtility.UrlEncode(settings.PortalUrl + "?QUERY=BACKURL_SUBMIT") + (user.IsDelegationMode ? "&ID_USER_DELEGATOR=" + user.UserId : ""),
                startContextUrl = settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_START&NO_REDIR=Y&ID_PROCESS=" + processId + (user.IsDelegationMode ? "&ID_USER_DELEGATOR=" + user.UserId : ""),
                graphicalUrl = settings.PortalUrl + "?QUERY=PROCESS_WORKFLOW_GRAPHICAL&ID_PROCESS=" + processId + (user.IsDelegationMode ? "&ID_USER_DELEGATOR=" + user.UserId : ""),
                graphicalContextUrl = settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_WORKFLOW_GRAPHICAL&ID_PROCESS=" + processId + (user.IsDelegationMode ? "&ID_USER_DELEGATOR=" + user.UserId : ""),
                dateUpdated = ToIsoDate(row["DATE_UPDATE"]),
                updatedBy = ToGlobalId(WorkflowSchemaTypes.User, row["ID_USER_UPDATE"]),
                accessType = administratorOrManager ? DataAccess.GetStringFieldValue(row["ACCESSLEVEL"]) : null,
                folder = administratorOrManager ? ToGlobalId(WorkflowSchemaTypes.ProcessFolder, row["ID_FOLDER"]) : null,
                archiveActivityResults = administratorOrManager ? ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["ARCHIVE_ACTIVITY_RESULT"])) : (bool?)null,
                hasUserDefinedAttributes = administratorOrManager ? ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["BUILTIN_FORM"])) : (bool?)null,
                hasLegacyCaseData = administratorOrManager ? ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["RELDATA_STOREINDB"])) : (bool?)null,
                isSubProcess = administratorOrManager ? ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["SUBFLOW"])) : (bool?)null,
                deadlineDuration = administratorOrManager ? DataAccess.GetInt32FieldValue(row["LIMIT"], -1) : -1,
                deadlineTimeUnit = administratorOrManager ? limitUnit : null,
                isWorkingHoursOnly = administratorOrManager ? ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["DURATION_WORKHOUR"])) : (bool?)null,
                notifyOnCompletion = administratorOrManager ? ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["NOTIFY_COMPLETE"])) : (bool?)null,
                help = new
                {
                    message = DataAccess.GetStringFieldValue(row["HELP"]),
                    email = DataAccess.GetStringFieldValue(row["HELP_MAIL"]),
                    link = DataAccess.GetStringFieldValue(row["HELP_LINK"])
                },
                export = administratorOrManager ? new
                {
                    filename = processName + "v" + processVersion + ".xml",
                    mimeType = "application/xml",
                    downloadUrl = settings.AdminUrl + "?QUERY=PROCESS_EXPORT_XPDL&ID_PROCESS=" + DataAccess.GetInt32FieldValue(row["ID_PROCESS"], -1) + "&INCLUDE_FILE=Y&DOWNLOAD_FILE=Y",
                    sendUrl = settings.ApplicationUrl + string.Format(SendProcessDefinitionEndpoint, ToGlobalId(WorkflowSchemaTypes.Process, DataAccess.GetInt32FieldValue(row["ID_PROCESS"], -1)))
                } : null,
                userId = HasProperty(args, "userId") ? (string)args.userId : null,
                onBehalfOf = HasProperty(args, "onBehalfOf") ? (string)args.onBehalfOf : null
            };
        }

        /// <summary>
        /// Answers only for the effective user of this operation, which can differ from the viewer
        /// passed in.
        /// </summary>
        private object CanCreateRequest(WorkflowUserIdentity viewer, dynamic payload)
        {
            var args = payload.args;

            // When no id argument is given, processId is set to -1, so the check below rejects the
            // call before any permission lookup.
            int processId = HasProperty(args, "id") ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, args.id) : -1;
            if (processId < 0)
            {
                throw new ArgumentException("A process ID is required.");
            }

            // The out flag from identity resolution is discarded because only the resolved
            // identity matters here.
            WorkflowUserIdentity user = GetCurrentOperationUserIdentity(viewer, payload, out bool _);

            // Wraps the single boolean in an object so the client gets a named canCreateRequest
            // field.
            return new {
                canCreateRequest = user.CanCreateRequest(processId)
            };
        }
    }
}
