/*
 * Cancels the assignment of one action in a request and returns the action's global ID and
 * numbers. The request and action numbers, an optional super-user flag and a client mutation ID
 * come from the payload's input. The acting identity, which may be someone the viewer acts for, is
 * resolved first and checked for request access. The engine call runs only after that check
 * passes.
 */
using System;
using System.Data.OleDb;
using System.Security.Principal;
using System.Web;
using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.Web;
using Selnotec.Web.UI;
using Selnotec.Security;
using Selnotec.Workflow;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
      private object CancelActionAssignment(WorkflowUserIdentity viewer, dynamic payload) {
            GetActionNumbersFromInput(payload, out int processId, out int actionId);
            // Super-user mode is off unless input.isSuperUserMode is present and true.
            bool sysAdminMode = HasProperty(payload.args, "input.isSuperUserMode") && (bool)payload.args.input.isSuperUserMode;
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;
            WorkflowUserIdentity viewerOrDelegatedUser = GetCurrentOperationUserIdentity(viewer, payload, out bool isDelegated);

            // The check runs before any change, so a refused caller leaves the assignment
            // untouched.
            if (!viewer.HasViewerRequestAccess(processId, viewerOrDelegatedUser))
                throw new UnauthorizedAccessException("Unauthorized access to the request.");

            new WorkflowsManager(settings, (DataAccess)null).CancelActionAssignment(processId, actionId, viewerOrDelegatedUser, sysAdminMode);

            // onBehalfOfUserName is filled only when the operation identity is in delegation mode.
            return new
            {                
                clientMutationId = clientMutationId,               
                actionId = RelativeIdToGlobalId(WorkflowSchemaTypes.Action, processId, actionId),                
                delegationId = actionId,
                requestId = processId,
                requestNumber = processId,
                onBehalfOf = HasProperty(payload.args, "input.onBehalfOf") ? (string)payload.args.input.onBehalfOf : null,               
                onBehalfOfUserName = viewerOrDelegatedUser.IsDelegationMode ? ((Selnotec.Security.UserIdentity) viewerOrDelegatedUser).Username : null,
            };
        }
  }
}
