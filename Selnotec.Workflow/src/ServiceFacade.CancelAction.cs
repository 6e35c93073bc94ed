/*
 * Cancels one action of a workflow request. The payload supplies the request and action numbers,
 * and the code resolves the identity the operation runs as. It checks the viewer's access to the
 * request, then passes the cancellation to WorkflowsManager and returns a mutation result echoing
 * the inputs.
 */
using System;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object CancelAction(WorkflowUserIdentity viewer, dynamic payload)
        {
            int actionNumber;
            int requestNumber;
            // The first out value is the request number and the second the action number; both are
            // echoed in the result, the action number as schemaNumber.
            GetActionNumbersFromInput(payload, out requestNumber, out actionNumber);
            bool isSameAsViewer;
            // The operation identity can differ from the viewer when delegating, and it is the
            // identity passed on to the cancellation.
            WorkflowUserIdentity operationUserIdentity = this.GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
            WorkflowsManager workflowsManager = new WorkflowsManager(this.settings, null);
            // Access is checked against the viewer, not the operation identity; a refusal throws
            // before any input fields are read.
            if (!viewer.HasRequestAccess(requestNumber))
            {
                throw new UnauthorizedAccessException("Action cancellation not authorized.");
            }
            string clientMutationId = (!HasProperty(payload.args, "input.clientMutationId")) ? null : ((string)payload.args.input.clientMutationId);
            // With no input.type the cancellation type defaults to "CANCEL".
            string type = (!HasProperty(payload.args, "input.type")) ? "CANCEL" : ((string)payload.args.input.type);
            string exceptionMessage = (!HasProperty(payload.args, "input.exception.message")) ? null : ((string)payload.args.input.exception.message);
            string exceptionSource = (!HasProperty(payload.args, "input.exception.source")) ? null : ((string)payload.args.input.exception.source);
            WorkflowException ex = null;
            // An exception is attached only when a message is present; a source with an empty or
            // missing message is dropped.
            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                ex = new WorkflowException(WorkflowException.ExceptionCode.Custom, exceptionSource, exceptionMessage);
            }
            workflowsManager.CancelAction(requestNumber, actionNumber, operationUserIdentity, type, ex, false);
            return new
            {
                clientMutationId = clientMutationId,
                id = ServiceFacade.RelativeIdToGlobalId(ServiceFacade.WorkflowSchemaTypes.Action, requestNumber, actionNumber),
                requestNumber = requestNumber,
                schemaNumber = actionNumber,
                onBehalfOf = (!HasProperty(payload.args, "input.onBehalfOf")) ? null : ((string)payload.args.input.onBehalfOf),
                viewerWhenDelegating = (!operationUserIdentity.IsDelegationMode) ? null : ((UserIdentity)operationUserIdentity).Username
            };
        }
    }
}
