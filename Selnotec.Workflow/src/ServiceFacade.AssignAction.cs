/*
 * Handles the assign-action mutation. It reads the request and action numbers from the payload and
 * builds the assignee's identity from either a global ID or a user name. It checks that the viewer
 * can access the request, then hands the assignment to the workflow manager and returns
 * identifiers for the client.
 */
using Selnotec.Security;
using System;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Implements a DalviVio GraphQL API that can be consumed by clients over HTTP.
    /// </summary>
    public partial class ServiceFacade
    {
		#region Mutation resolvers
        object AssignAction(WorkflowUserIdentity viewer, dynamic payload)
        {
            GetActionNumbersFromInput(payload, out int processId, out int activityId);

            // At least one assignee field is required; both may be given.
            if (!HasProperty(payload.args, "input.assigneeId") && !HasProperty(payload.args, "input.assigneeUserName"))
                throw new ArgumentException(message: "An assignee ID or username is required.");

            // When both are present, assigneeId wins; it is converted from a global User ID to a
            // numeric ID, while the user-name path applies the domain-prefix removal setting.
            var assignee = HasProperty(payload.args, "input.assigneeId") ? new WorkflowUserIdentity(FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (string)payload.args.input.assigneeId), readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString) : new WorkflowUserIdentity((string)payload.args.input.assigneeUserName, readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString, settings.ApplicationSecurityRemoveDomainPrefix);
            bool delegationMode;
            WorkflowUserIdentity current = GetCurrentOperationUserIdentity(viewer, payload, out delegationMode);
            // Access is checked for the acting identity, before any change is made.
            if (!viewer.HasViewerRequestAccess(processId, current))
                throw new UnauthorizedAccessException(message: "Unauthorized access to the request.");
            // An absent flag means true; only an explicit false turns super-user mode off.
            bool superUserMode = !HasProperty(payload.args, "input.isSuperUserMode") || (bool)payload.args.input.isSuperUserMode;
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;

            var wfManager = new WorkflowsManager(settings);
            wfManager.AssignAction(processId, activityId, current, assignee, superUserMode);
            return new
            {
                clientMutationId = clientMutationId,
                id = RelativeIdToGlobalId(WorkflowSchemaTypes.Action, processId, activityId),
                number = activityId,
                requestNumber = processId,
                onBehalfOf = HasProperty(payload.args, "input.onBehalfOf") ? (string)payload.args.input.onBehalfOf : null,
                onBehalfOfUserName = current.IsDelegationMode ? (current as UserIdentity).Username : null
            };
        }
        #endregion
    }
}
