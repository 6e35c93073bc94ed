/*
 * Completes a web form action on a workflow request and returns a result object describing it. The
 * request number, action number and activity name are read from the payload, the acting identity
 * (possibly a delegated one) is resolved, and request access is checked before anything changes. A
 * WorkflowsManager then picks the action, the submitted parameters are posted to it, and the
 * result echoes the mutation id, action ids and delegation details.
 */
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using DalviVio.My.Data;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// payload is dynamic, so members of payload.args are resolved at run time; each optional
        /// input is guarded with HasProperty and read as null when absent.
        /// </summary>
        private object CompleteFormAction(WorkflowUserIdentity viewer, dynamic payload)
        {
            GetActionNumbersAndActivityNameFromInput(payload, out int requestNumber, out int actionNumber, out string activityName);

            string mutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;

            WorkflowUserIdentity operationUserIdentity = GetCurrentOperationUserIdentity(viewer, payload, out bool isDelegated);

            // The access check runs before any workflow call, so an unauthorized caller gets
            // UnauthorizedAccessException and no input is posted.
            if (!viewer.HasViewerRequestAccess(requestNumber, operationUserIdentity))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the request.");
            }

            var workflowsManager = new WorkflowsManager(settings, null);

            // the currently selected action is used (open is the default to complete a WF form)
            actionNumber = DataAccess.GetInt32FieldValue(
                string.IsNullOrEmpty(activityName) ?
                    workflowsManager.GetAction(requestNumber, actionNumber) :           // to pick the default
                    workflowsManager.GetAction(requestNumber, activityName, "open"),  // to pick based on name
                "ID_ACTIVITY_INST",
                -1);

            // validate and post the user's input
            workflowsManager.CompleteWebFormAction(
                requestNumber,
                actionNumber,
                new ContextParameters(CreateContextFromParameters(HasProperty(payload.args, "input.parameters") ? payload.args.input.parameters : null)),
                operationUserIdentity);

            string onBehalfOf = HasProperty(payload.args, "input.onBehalfOf") ? (string)payload.args.input.onBehalfOf : null;

            // viewerUsername is filled only in delegation mode and is null otherwise.
            return new
            {
                mutationId,
                actionGlobalId = RelativeIdToGlobalId(WorkflowSchemaTypes.Action, requestNumber, actionNumber),
                actionNumber = actionNumber,
                processNumber = requestNumber,
                onBehalfOf,
                viewerUsername = operationUserIdentity.IsDelegationMode ? ((UserIdentity)operationUserIdentity).Username : null,
            };
        }
    }
}
