/*
 * Starts an interactive action on a process instance: it reads the instance and action identifiers
 * from the payload, resolves which user the operation runs for, checks that user's request access,
 * and then asks the workflows manager to start the action. The returned object echoes the client
 * mutation id and gives the action's global and numeric identifiers.
 */
using System;

using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;




namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object StartInteractiveAction(WorkflowUserIdentity viewer, dynamic payload)
        {
            GetActionNumbersAndActivityNameFromInput(payload, out int processInstId, out int activityInstId, out string activityName);
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? ((string)payload.args.input.clientMutationId) : (null);
            WorkflowUserIdentity onBehalfOfViewer = GetCurrentOperationUserIdentity(viewer, payload, out bool isAnotherUser);
            // The check runs before any workflow change, so a refused request leaves nothing
            // started.
            if (!viewer.HasViewerRequestAccess(processInstId, onBehalfOfViewer))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the request.");
            }
            var wfm = new WorkflowsManager(settings, null);
            // A non-empty activity name takes precedence: the numeric action id from the input is
            // replaced by the id of the named action, looked up with "open", and -1 is passed as
            // the default.
            activityInstId = DataAccess.GetInt32FieldValue((!string.IsNullOrEmpty(activityName) ? wfm.GetAction(processInstId, activityName, "open") : wfm.GetAction(processInstId, activityInstId)), "ID_ACTIVITY_INST", -1);
            wfm.StartInteractiveAction(processInstId, activityInstId, onBehalfOfViewer);
            string onBehalfOf = HasProperty(payload.args, "input.onBehalfOf") ? ((string)payload.args.input.onBehalfOf) : (null);

            // The onBehalfOfUsername field is filled only in delegation mode and is null
            // otherwise.
            return new { clientMutationId, activityInstanceGlobalId = RelativeIdToGlobalId(WorkflowSchemaTypes.Action, processInstId, activityInstId), activityInstanceNumber = activityInstId, processInstanceNumber = processInstId, onBehalfOf, onBehalfOfUsername = onBehalfOfViewer.IsDelegationMode ? onBehalfOfViewer.Username : null };
        }

    }

}
